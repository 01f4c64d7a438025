/*
 * Declares a builder that makes a widget from an ID, paths and a config file name, taking either
 * one input path or several. It also declares the enums naming toolchain kinds, widget platforms
 * and widget run modes.
 */
using DilatometerOptionController.Records;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DilatometerOptionController.Toolchains
{
    interface IWidgetBuilder
    {
        /// <summary>
        /// When mode is omitted it defaults to continuous, in both overloads.
        /// </summary>
        IWidgetComm Construct(string id, string widgetPath, string basePath, 
            string inputPath, string outputPath, string configFileName,
            WidgetUseMode mode = WidgetUseMode.continuous);
        IWidgetComm Construct( string id, string widgetPath, string basePath,
            List<string> inputPaths,string outputPath, string configFileName,
            WidgetUseMode mode = WidgetUseMode.continuous);
    }
    enum ToolchainType
    {
        View,
        Table,
        HiddenTable
    }
    enum WidgetPlatform
    {
        dynacool,
        ppms,
        versalab,
        none
    }

    enum WidgetUseMode
    {
        one_shot,
        continuous,
        none
    }
}
