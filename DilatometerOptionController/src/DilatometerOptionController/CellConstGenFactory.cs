/*
 * Builds and starts a cell constant calculation from two measurement regions. GetGenerator creates
 * two new output folders under a temp folder beside the system path and runs one cell imbalance
 * toolchain per region. It then averages the two regions' sample lengths and passes the
 * toolchains, parameters, Standards folder path and length to an injected delegate that creates
 * the generator. The generator is started before it is returned, so callers poll it for the result
 * rather than wait on this call.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DilatometerOptionController
{
    using Records;
    using Toolchains;

    class CellConstGenFactory : ICellConstGenFactory
    {
        /// <summary>
        /// Creates the generator from, in order, the two scan toolchains, the parameters, the
        /// reference table folder and the averaged sample length.
        /// </summary>
        private readonly Func<Tuple<IToolchain, IToolchain>, CellConstGenParams, string, double, ICellConstantGenerator> cellConstGenFactory;
        private readonly string dilatometerBasePath;
        private readonly IProjectManager projectManager;
        private readonly IToolchainFactory tcFactory;
        private readonly IDOCErrorLogger logger;
        private readonly IToolchainManager tcManager;

        public CellConstGenFactory(string systemPath, IProjectManager _projManager, IToolchainFactory _tcFactory, IDOCErrorLogger logger,
                                    IToolchainManager _tcManager, Func<Tuple<IToolchain, IToolchain>, CellConstGenParams, string, double, ICellConstantGenerator> cellConstGenFactory)


        {
            projectManager = _projManager;
            tcFactory = _tcFactory;
            tcManager = _tcManager;
            // The base path is the parent directory of systemPath, so the temp and Standards
            // folders sit beside systemPath rather than inside it.
            dilatometerBasePath = Directory.GetParent(systemPath).ToString();
            this.cellConstGenFactory = cellConstGenFactory;
            this.logger = logger;
        }

        public ICellConstantGenerator GetGenerator(CellConstGenParams cellConstParams)
        {
            // create and run scans
            string tempPath = Path.Combine(dilatometerBasePath, "temp");
            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            string scanToolchainName = "CellConstGen";
            string newId = CreateUniqueId(tempPath, scanToolchainName);
            string toolchainOutputPath = Path.Combine(tempPath, newId);
            if (!Directory.Exists(toolchainOutputPath))
                Directory.CreateDirectory(toolchainOutputPath);

            // The second id is built from the first. With an empty temp folder, for example, the
            // ids become CellConstGen0 and CellConstGen00, so the two scans never share an output
            // folder.
            string newId2 = CreateUniqueId(tempPath, newId);
            string toolchainOutputPath2 = Path.Combine(tempPath, newId2);
            if (!Directory.Exists(toolchainOutputPath2))
                Directory.CreateDirectory(toolchainOutputPath2);

            IToolchain scanToolchain1 = tcFactory.CreateImbalanceToolchain(toolchainOutputPath, newId, newId, cellConstParams.cellCalVersion1, new List<string> {cellConstParams.measureRegion1Id});
            // point output path to scan file to be produced
            scanToolchain1.OutputPath = Path.Combine(toolchainOutputPath, "CellConst.dat");
            // The generator later deletes the parent folder of each OutputPath, so these folders
            // belong to the generator once it exists.
            scanToolchain1.Type = ToolchainType.HiddenTable;

            IToolchain scanToolchain2 = tcFactory.CreateImbalanceToolchain(toolchainOutputPath2, newId2, newId2, cellConstParams.cellCalVersion2, new List<string> {cellConstParams.measureRegion2Id});
            // point output path to scan file to be produced
            scanToolchain2.OutputPath = Path.Combine(toolchainOutputPath2, "cellConst.dat");
            scanToolchain2.Type = ToolchainType.HiddenTable;

            tcManager.RunToolchain(scanToolchain1);
            tcManager.RunToolchain(scanToolchain2);

            // use the average sample length of both cells for the calculation
            MeasurementRegion measureRegion1 = projectManager.GetMeasurementRegion(cellConstParams.measureRegion1Id);
            SampleCellProperties samplePropsCell1 = projectManager.GetSampleCellProperty(measureRegion1.samplePropertiesID);

            MeasurementRegion measureRegion2 = projectManager.GetMeasurementRegion(cellConstParams.measureRegion2Id);
            SampleCellProperties samplePropsCell2 = projectManager.GetSampleCellProperty(measureRegion2.samplePropertiesID);

            // For example, sample lengths of 2.0 and 3.0 give 2.5.
            double length = (samplePropsCell1.sampleLength + samplePropsCell2.sampleLength) / 2.0;
            string refPath = Path.Combine(dilatometerBasePath, "Standards");
            ICellConstantGenerator cGen = cellConstGenFactory.Invoke( Tuple.Create( scanToolchain1, scanToolchain2), cellConstParams, refPath, length);
            cGen.logger = logger;
            // Starts the background polling task and returns at once; the result comes later
            // through IsComplete and GetConstant.
            cGen.Generate();
            return cGen;
        }

        /// <summary>
        /// Appends a counter that starts at 0 to baseName and returns the first name with no
        /// directory under basePath; it only checks and creates nothing.
        /// </summary>
        private string CreateUniqueId(string basePath, string baseName)
        {
            int count = 0;
            string name;
            do
            {
                name = baseName + count;
                count++;
            } while (Directory.Exists(Path.Combine(basePath, name)));

            return name;
        }
    }
}
