/*
 * Builds toolchains for views and baseline tables by writing each stage's config file and then
 * adding the matching widget, so each stage reads the file the previous stage writes. Raw dilation
 * is the common base: a slicer turns the project's raw data into sliced.dat, and a transform turns
 * that into transformed.dat. Thermal expansion and magnetostriction chains extend that base with a
 * filter (filtered.dat) and a second transform, while a merged view is a single widget fed by
 * several files. Each config stream is disposed before its widget is added. Widget order fixes
 * both the Start order and which stage produces the chain output.
 */
using System;
using System.IO;
using System.Collections.Generic;
using DilatometerOptionController;
using DilatometerOptionController.Records;
using BRIRIREX.Stream.Interfaces;
using Autofac.Features.OwnedInstances;

namespace DilatometerOptionController.Toolchains
{
    class ToolchainFactory : IToolchainFactory
    {
        private readonly IProjectManager projectManager;
        private readonly IToolchainProvider toolchainProvider;
        private readonly IWidgetBuilder widgetBuilder;
        /// <summary>
        /// Takes a path and a flag (always true in these calls) and returns an Owned stream;
        /// disposing the Owned wrapper at the end of each using block releases the stream and
        /// whatever the container created for it.
        /// </summary>
        private readonly Func<string, bool, Owned<IOutStream>> outstreamFactory;
        /// <summary>
        /// Folder holding the widget executables; it is also passed into several Configurator
        /// calls.
        /// </summary>
        private readonly string systemPath;

        public ToolchainFactory(IProjectManager _projectManager, IToolchainProvider _toolchainProvider, IWidgetBuilder _widgetBuilder, Func<string, bool, Owned<IOutStream>> outstreamFactory, string _systemPath)
        {
            systemPath = _systemPath;
            projectManager = _projectManager;
            toolchainProvider = _toolchainProvider;
            widgetBuilder = _widgetBuilder;
            this.outstreamFactory = outstreamFactory;
        }

        public IToolchain CreateViewToolchain(string viewPath, bool stream)
        {
            IToolchain toolchain = null;
            // Returns null when the path has no record or the record matches none of the four
            // types below. The checks run in order, and the first match wins.
            if (projectManager.HasViewRecord(viewPath))
            {
                ViewRecord viewRecord = projectManager.GetViewRecord(viewPath);
                if (viewRecord is RawDilationViewRecord)
                {
                    toolchain = CreateRawDilationToolchain(viewRecord, stream);
                }
                else if (viewRecord is ThermExpViewRecord)
                {
                    toolchain = CreateThermalExpansionToolchain(viewRecord, stream);
                }
                else if (viewRecord is MagnetostrictionViewRecord)
                {
                    toolchain = CreateMagnetostrictionToolchain(viewRecord, stream);
                }
                else if (viewRecord is MergedViewRecord) 
                {
                    toolchain = CreateMergedViewToolchain(viewRecord, stream);
                }

                // Only records with a name get OutputPath, Type and IsStreaming. OutputPath is the
                // project folder plus the view path with .dat, so project P1 and view v7 give
                // P1/v7.dat. Toolchain.Start writes this onto the last widget, and a merged view
                // reads a source view from the same path.
                if (toolchain != null && viewRecord.name != null)
                {
                    toolchain.OutputPath = Path.Combine(viewRecord.projectID, viewPath + ".dat");
                    toolchain.Type = ToolchainType.View;
                    toolchain.IsStreaming = stream;
                }
            }

            return toolchain;
        }

        public IToolchain CreateBaselineGenerationToolchain(BaselineGeneratorParams gen) 
        {
            IToolchain toolchain = null;
            switch (gen.baselineType)
            {
                case BaselineType.ThermalExpansion:
                    // tableName becomes both the toolchain ID and the baseline folder name. The
                    // region list is copied, so each builder works on its own list; only the
                    // thermal chain receives referenceDataID.
                    toolchain = CreateBaselineThermalExpansionToolchain(gen.tableName, gen.cellCalibrationVersionID, new List<string>(gen.measureRegionIds), gen.dilationAveragingAndOutputInterval, gen.slopeAverage, gen.referenceDataID);
                    break;
                case BaselineType.Magnetostriction:
                    toolchain = CreateBaselineMagnetostrictionToolchain(gen.tableName, gen.cellCalibrationVersionID, new List<string>(gen.measureRegionIds), gen.dilationAveragingAndOutputInterval, gen.slopeAverage);
                    break;
            }
            // A baselineType outside the two cases leaves toolchain null, so this line throws
            // NullReferenceException.
            toolchain.Type = ToolchainType.Table;
            return toolchain;
        }

        protected IToolchain CreateRawDilationToolchain(ViewRecord viewRecord, bool stream)
        {
            // Each call gets a fresh Toolchain from the provider. The view record ID becomes its
            // ID, which the manager uses as its key.
            IToolchain toolchain = toolchainProvider.ProvideToolchain();
            toolchain.toolchainId = viewRecord.ID;

            // All config and intermediate files for the view live in projectID/views/ID. The
            // derived view builders recompute this same folder so their file names line up with
            // these stages.
            string configPath = Path.Combine(viewRecord.projectID, "views", viewRecord.ID);

            // Create the slicer config file
            using (var outStream = outstreamFactory(Path.Combine(configPath, "slicer.cfg"), true))
            {
                // The stream flag only reaches the slicer configuration; both widgets here are
                // added as continuous whatever its value.
                outStream.Value.Write(Configurator.GetSlicerConfiguration(projectManager, viewRecord.ID, stream));
            }

            // Add in the slicer
            toolchain.AddWidget(widgetBuilder.Construct("slicer", 
                Path.Combine(systemPath, "DilSlicer.exe"),
                configPath,
                Path.Combine(viewRecord.projectID, "raw", "data.sjson"),
                Path.Combine(configPath, "sliced.dat"),
                "slicer.cfg",
                WidgetUseMode.continuous));

            // Create the Dilation Transformation file
            using (var outStream = outstreamFactory(Path.Combine(configPath, "MELSADEX1.cfg"), true))
            {
                outStream.Value.Write(Configurator.GetDilationTransformConfiguration(systemPath));
            }

            // Add in the transform
            toolchain.AddWidget(widgetBuilder.Construct("mvtransform1",
                 Path.Combine(systemPath, "MVTransform.exe"),
                 configPath,
                 Path.Combine(configPath, "sliced.dat"),
                 Path.Combine(configPath, "transformed.dat"),
                 "MELSADEX1.cfg",
                 WidgetUseMode.continuous));

            // Two widgets, slicer then transform, ending at transformed.dat, which the thermal
            // expansion and magnetostriction builders use as their filter input.
            return toolchain;
        }

        public IToolchain CreateImbalanceToolchain(string basePath, string toolchainID, string title, string celCalID, List<string> regionIDs)
        {
            IToolchain toolchain = toolchainProvider.ProvideToolchain();
            toolchain.toolchainId = toolchainID;
            // Unlike the view chains, this writes into a caller-chosen basePath and reads raw data
            // from the current project record rather than a view record. The slicer config uses a
            // centering amount of 0.0 and OffsetMode.set.
            string fileName = "cellConstSlicer.cfg";
            string filePath = Path.Combine(basePath, fileName);

            using (var outStream = outstreamFactory(filePath, true))
            {
                outStream.Value.Write(Configurator.GetSlicerConfiguration(
                    projectManager,
                    title,
                    celCalID,
                    regionIDs,
                    0.0,  // default centering amount
                    OffsetMode.set,
                    null,
                    null,
                    null,
                    null));
            }

            // add in the slicer
            toolchain.AddWidget(widgetBuilder.Construct(
                "slicer",
                Path.Combine(systemPath, "DilSlicer.exe"),
                basePath,
                Path.Combine(projectManager.ProjectRec.ID, "raw", "data.sjson"),
                Path.Combine(basePath, "sliced.dat"),
                fileName,
                WidgetUseMode.continuous));

            // create transform file
            string transformFileName = "MELSADEX_CellConst.cfg";
            string transformFilePath = Path.Combine(basePath, transformFileName);
            // The transform config is written only when missing, so an existing
            // MELSADEX_CellConst.cfg in basePath is reused as is, while the slicer config above is
            // rewritten on every call.
            if (!File.Exists(transformFilePath))
            {
                using (var outStream = outstreamFactory(transformFilePath, true))
                {
                    outStream.Value.Write(Configurator.GetImbalanceTransformConfiguration(systemPath));
                }
            }

            // add in the transform
            toolchain.AddWidget(widgetBuilder.Construct("mvtransform1",
                Path.Combine(systemPath, "MVTransform.exe"),
                basePath,
                Path.Combine(basePath, "sliced.dat"),
                Path.Combine(basePath, "transformed.dat"),
                transformFileName,
                WidgetUseMode.continuous));

            // Same two-stage shape as the raw dilation chain: the slicer writes sliced.dat and the
            // transform writes transformed.dat, both in basePath.
            return toolchain;
        }

        /// <summary>
        /// Baseline form of the raw dilation chain. Its files go to
        /// projectID/baselines/temp/toolchainID, and the optional refID is forwarded to the slicer
        /// configuration; both callers create that folder before calling.
        /// </summary>
        private IToolchain CreateBaselineDilationToolchain(string toolchainID, string title, string celCalID, List<string> regionIDs, string refID=null)
        {
            IToolchain toolchain = toolchainProvider.ProvideToolchain();
            toolchain.toolchainId = toolchainID;

            string configPath = Path.Combine(projectManager.ProjectRec.ID, "baselines", "temp", toolchainID);

            using (var outStream = outstreamFactory(Path.Combine(configPath, "slicer.cfg"), true))
            {
                outStream.Value.Write(Configurator.GetSlicerConfiguration(
                    projectManager,
                    title,
                    celCalID,
                    regionIDs, 
                    0.0, // default centering amount
                    OffsetMode.set,
                    null,
                    refID, 
                    null,
                    null));
            }

            // add in the slicer
            toolchain.AddWidget(widgetBuilder.Construct("slicer",
                Path.Combine(systemPath, "DilSlicer.exe"),
                configPath,
                Path.Combine(projectManager.ProjectRec.ID, "raw", "data.sjson"),
                Path.Combine(configPath, "sliced.dat"),
                "slicer.cfg",
                WidgetUseMode.continuous));

            using (var outStream = outstreamFactory(Path.Combine(configPath, "MELSADEX1.cfg"), true))
            {
                // create dilation transform file
                outStream.Value.Write(Configurator.GetDilationTransformConfiguration(systemPath));
            }

            // add in the dilation tranform
            toolchain.AddWidget(widgetBuilder.Construct("mvtransform1",
                 Path.Combine(systemPath, "MVTransform.exe"),
                 configPath,
                 Path.Combine(configPath, "sliced.dat"),
                 Path.Combine(configPath, "transformed.dat"),
                 "MELSADEX1.cfg",
                 WidgetUseMode.continuous));

            return toolchain;
        }

        private IToolchain CreateThermalExpansionToolchain(ViewRecord viewRecord, bool stream)
        {
            // Starts from the two-stage raw dilation chain and appends a filter and a second
            // transform, giving four widgets with alpha.dat as the final output.
            IToolchain toolchain = CreateRawDilationToolchain(viewRecord, stream);

            string configPath = Path.Combine(viewRecord.projectID, "views", viewRecord.ID);

            // create the filter config
            using (var outStream = outstreamFactory(Path.Combine(configPath, "GFW.cfg"), true))
            {
                // Filter settings here come from the view record, whereas the baseline builders
                // pass an explicit interval and slope.
                outStream.Value.Write(Configurator.GetFilterConfiguration(systemPath, projectManager, viewRecord.ID));
            }

            // add in the filter
            toolchain.AddWidget(widgetBuilder.Construct("filter",
                 Path.Combine(systemPath, "MVFilter.exe"),
                 configPath,
                 Path.Combine(configPath, "transformed.dat"),
                 Path.Combine(configPath, "filtered.dat"),
                 "GFW.cfg",
                 WidgetUseMode.continuous));

            // create the transform config
            using (var outStream = outstreamFactory(Path.Combine(configPath, "MELSADEX2.cfg"), true))
            {
                outStream.Value.Write(Configurator.GetAlphaTransformConfiguration(projectManager, viewRecord.ID));
            }

            // add in the transform
            toolchain.AddWidget(widgetBuilder.Construct("transform2",
                 Path.Combine(systemPath, "MVTransform.exe"),
                 configPath,
                 Path.Combine(configPath, "filtered.dat"),
                 Path.Combine(configPath, "alpha.dat"),
                 "MELSADEX2.cfg",
                 WidgetUseMode.continuous));

            return toolchain;
        }

        private IToolchain CreateBaselineThermalExpansionToolchain(string toolchainID, 
                                                                   string cellCalID, 
                                                                   List<string> regionIDs, 
                                                                   double dilationAveragingAndOutputInterval, 
                                                                   double slopeAverage, 
                                                                   string referenceDataID)
        {

            // The folder is created before the dilation chain writes slicer.cfg and MELSADEX1.cfg
            // into it. CreateBaselineDilationToolchain recomputes the same path from the same ID,
            // and the ID is passed to it as the title too.
            var configPath = Path.Combine(projectManager.ProjectRec.ID, "baselines", "temp", toolchainID);
            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);

            // generate dilation data
            IToolchain toolchain = CreateBaselineDilationToolchain(toolchainID, toolchainID, cellCalID, regionIDs, referenceDataID);

            // create the filter configuration
            using (var outStream = outstreamFactory(Path.Combine(configPath, "GFW.cfg"), true))
            {
                // Filter parameters come straight from the generator: the averaging and output
                // interval and the slope average.
                outStream.Value.Write(Configurator.GetFilterConfiguration(systemPath, dilationAveragingAndOutputInterval, slopeAverage));
            }

            // add in the filter
            toolchain.AddWidget(widgetBuilder.Construct("filter",
                 Path.Combine(systemPath, "MVFilter.exe"),
                 configPath,
                 Path.Combine(configPath, "transformed.dat"),
                 Path.Combine(configPath, "filtered.dat"),
                 "GFW.cfg",
                 WidgetUseMode.continuous));

            // create the transform configuration
            using (var outStream = outstreamFactory(Path.Combine(configPath, "MELSADEX2.cfg"), true))
            {
                // The alpha transform config is built with all three arguments null, so no project
                // manager or view ID feeds it.
                outStream.Value.Write(Configurator.GetAlphaTransformConfiguration(null, null, null));
            }

            // add in the transform
            toolchain.AddWidget(widgetBuilder.Construct("transform2",
                 Path.Combine(systemPath, "MVTransform.exe"),
                 configPath,
                 Path.Combine(configPath, "filtered.dat"),
                 Path.Combine(configPath, "alpha.dat"),
                 "MELSADEX2.cfg",
                 WidgetUseMode.continuous));

            // Four widgets ending in alpha.dat under the baseline temp folder.
            // CreateBaselineGenerationToolchain then marks the chain as a table.
            return toolchain;
        }




        private IToolchain CreateMagnetostrictionToolchain(ViewRecord viewRecord, bool stream)
        {
            // Same shape as the thermal expansion view, except that the second transform uses the
            // lambda configuration and writes lambda.dat.
            IToolchain toolchain = CreateRawDilationToolchain(viewRecord, stream);

            string configPath = Path.Combine(viewRecord.projectID, "views", viewRecord.ID);

            // create the filter configuration
            using (var outStream = outstreamFactory(Path.Combine(configPath, "GFW.cfg"), true))
            {
                outStream.Value.Write(Configurator.GetFilterConfiguration(systemPath, projectManager, viewRecord.ID));
            }

            // add in the filter
            toolchain.AddWidget(widgetBuilder.Construct("filter",
                 Path.Combine(systemPath, "MVFilter.exe"),
                 configPath,
                 Path.Combine(configPath, "transformed.dat"),
                 Path.Combine(configPath, "filtered.dat"),
                 "GFW.cfg",
                 WidgetUseMode.continuous));

            // create the transform configuration
            using (var outStream = outstreamFactory(Path.Combine(configPath, "MELSADEX2.cfg"), true))
            {
                outStream.Value.Write(Configurator.GetLambdaTransformConfiguration(projectManager, viewRecord.ID));
            }

            // add in the transform
            toolchain.AddWidget(widgetBuilder.Construct("transform2",
                 Path.Combine(systemPath, "MVTransform.exe"),
                 configPath,
                 Path.Combine(configPath, "filtered.dat"),
                 Path.Combine(configPath, "lambda.dat"),
                 "MELSADEX2.cfg",
                 WidgetUseMode.continuous));

            return toolchain;
        }

        private IToolchain CreateBaselineMagnetostrictionToolchain(string toolchainID, 
                                                                   string cellCalID, 
                                                                   List<string> regionIDs, 
                                                                   double dilationAveragingAndOutputInterval, 
                                                                   double slopeAverage)
        {
            // Mirrors the thermal baseline, except that no reference data ID reaches the slicer
            // config.
            var configPath = Path.Combine(projectManager.ProjectRec.ID, "baselines", "temp", toolchainID);
            if (!Directory.Exists(configPath))
                Directory.CreateDirectory(configPath);

            // generate dilation data
            IToolchain toolchain = CreateBaselineDilationToolchain(toolchainID, toolchainID, cellCalID, regionIDs);

            // create the filter configuration
            using (var outStream = outstreamFactory(Path.Combine(configPath, "GFW.cfg"), true))
            {
                outStream.Value.Write(Configurator.GetFilterConfiguration(systemPath, dilationAveragingAndOutputInterval, slopeAverage));
            }

            // add in the filter
            toolchain.AddWidget(widgetBuilder.Construct("filter",
                 Path.Combine(systemPath, "MVFilter.exe"),
                 configPath,
                 Path.Combine(configPath, "transformed.dat"),
                 Path.Combine(configPath, "filtered.dat"),
                 "GFW.cfg",
                 WidgetUseMode.continuous));

            // create the transform configuration
            using (var outStream = outstreamFactory(Path.Combine(configPath, "MELSADEX2.cfg"), true))
            {
                // The lambda config is built with a null argument. This stage still writes
                // alpha.dat, the same final file name as the thermal baseline.
                outStream.Value.Write(Configurator.GetLambdaTransformConfiguration2(null));
            }

            // add in the transform
            toolchain.AddWidget(widgetBuilder.Construct("transform2",
                 Path.Combine(systemPath, "MVTransform.exe"),
                 configPath,
                 Path.Combine(configPath, "filtered.dat"),
                 Path.Combine(configPath, "alpha.dat"),
                 "MELSADEX2.cfg",
                 WidgetUseMode.continuous));

            return toolchain;
        }

        /// <summary>
        /// A merged view is one widget with several inputs. It runs continuous when streaming and
        /// one-shot otherwise.
        /// </summary>
        private IToolchain CreateMergedViewToolchain(ViewRecord viewRecord, bool stream)
        {
            IToolchain toolchain = toolchainProvider.ProvideToolchain();
            toolchain.toolchainId = viewRecord.ID;

            var viewPath = Path.Combine(viewRecord.projectID, "views", viewRecord.ID);

            // add merge config
            using (var outStream = outstreamFactory(Path.Combine(viewPath, "merge.cfg"), true))
            {
                outStream.Value.Write(Configurator.GetMergeConfiguration(projectManager, viewRecord.ID));
            }

            // The cast holds because CreateViewToolchain routes only MergedViewRecord instances
            // here.
            var mergedRecord = (MergedViewRecord)viewRecord;
            var fileList = new List<string>();
            // Source views are read from their chain outputs, the project folder plus the path
            // with .dat, which matches the OutputPath set in CreateViewToolchain. External .dat
            // paths follow unchanged, so the inputs are ordered views first, then files.
            foreach (var param in mergedRecord.viewPathParams)
            {
                fileList.Add(Path.Combine(viewRecord.projectID, param.path + ".dat"));
            }
            foreach (var param in mergedRecord.datfilePathParams)
            {
                fileList.Add(param.path);
            }
            
            // add merge transform
            toolchain.AddWidget(widgetBuilder.Construct("mvmerge",
                Path.Combine(systemPath, "MVMerge.exe"),
                viewPath,
                fileList,
                Path.Combine(viewPath, "merged.dat"),
                "merge.cfg",
                stream ? WidgetUseMode.continuous : WidgetUseMode.one_shot));

            // The single widget is also the output stage: it writes merged.dat unless
            // CreateViewToolchain then assigns an OutputPath.
            return toolchain;
        }
    }
}
