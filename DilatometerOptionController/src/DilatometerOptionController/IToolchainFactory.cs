/*
 * Declares builders for three kinds of toolchain: a view toolchain, optionally streaming; a
 * baseline generation toolchain; and an imbalance toolchain that takes a title, cell calibration
 * ID and region IDs.
 */
using DilatometerOptionController.Toolchains;
using System.Collections.Generic;

namespace DilatometerOptionController
{
    interface IToolchainFactory
    {
        IToolchain CreateViewToolchain( string viewPath, bool stream );
        IToolchain CreateBaselineGenerationToolchain(BaselineGeneratorParams gen);
        IToolchain CreateImbalanceToolchain( string ourDir, string toolchainID, string title, 
            string celCalID, List<string> regionIDs );
    }
}
