/*
 * Waits in the background for a toolchain to finish processing, then turns its output into a
 * baseline table. StartGeneration stores the destination path and launches Service as a
 * long-running task. Service polls the toolchain every half second; once it reports completion,
 * Service calls CreateTable, deletes the folder holding the toolchain output and reloads the
 * project. CreateTable reads that output, fills in the sample length when exactly one measurement
 * region is used, and writes both a compare file and the baseline table. Exceptions inside the try
 * block are logged rather than rethrown.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DilatometerOptionController.IO;
using DilatometerOptionController.IO.Project;
using DilatometerOptionController.Records;
using DilatometerOptionController.Toolchains;
using FileIO;
using MELSADEX;
using BRIRIREX.FileIO.Interfaces;
namespace DilatometerOptionController
{
    class BaselineGenerationThread : IBaselineGenerationThread
    {
        private readonly Func<string, IDatFileWriter> datfileWriterFactory;
        private readonly BaselineGeneratorParams generatorParams;
        private readonly IDOCErrorLogger logger;
        private readonly IToolchain toolchain;
        private readonly IProjectManager projectManager;
        private readonly IDilatometerOptionFileIO fileIO;
        /// <summary>
        /// Token of tokenSource, set by StartGeneration; Service checks it on each pass to leave
        /// its polling loop.
        /// </summary>
        private CancellationToken ct;
        private string tablePath;
        private Task task;
        private CancellationTokenSource tokenSource;

        public BaselineGenerationThread(BaselineGeneratorParams generatorParams,
            IToolchain toolchain,
            Func<string, IDatFileWriter> datfileWriterFactory,
            IProjectManager projectManager,
            IDilatometerOptionFileIO fileIO,
            IDOCErrorLogger logger)
        {
            this.toolchain = toolchain;
            this.datfileWriterFactory = datfileWriterFactory;
            this.logger = logger;
            this.generatorParams = generatorParams;
            this.projectManager = projectManager;
            this.fileIO = fileIO;
        }

        public void StartGeneration(string _tablePath)
        {
            this.tablePath = _tablePath;
            this.tokenSource = new CancellationTokenSource();
            this.ct = this.tokenSource.Token;
            // LongRunning hints to the scheduler that this polling loop should get its own thread
            // rather than hold a pool thread through its sleeps.
            this.task = new Task(this.Service, this.tokenSource.Token, TaskCreationOptions.LongRunning);
            this.task.Start();
        }

        protected void Service()
        {
            this.ct.ThrowIfCancellationRequested();
            try
            {
                while (true)
                {
                    if (this.ct.IsCancellationRequested)
                    {
                        break;
                    }
                    if (this.toolchain.IsProcessingComplete)
                    {
                        this.toolchain.Abort();
                        this.CreateTable();
                        // Recursively removes the whole parent folder of the toolchain output, so
                        // CreateTable must have finished reading that output before this runs.
                        Directory.Delete(Directory.GetParent(this.toolchain.OutputPath).ToString(), true);
                        this.projectManager.Reload();
                        break;
                    }
                    Thread.Sleep(500);
                }
            }
            catch (Exception exception)
            {
                this.logger.Log("Baseline table generation failed with error: " + exception.Message, "Service");
            }
        }

        protected void CreateTable()
        {
            DatFileReader _measurementsFile =
                 new DatFileReader(new FileReader(this.toolchain.OutputPath, long.MaxValue));
            var generator = new BaselineTableGenerator(this.logger);
            MeasurementRegion region;
            SampleCellProperties sampleProps;
            // The sample length is taken only when the table comes from a single region; with
            // several regions it keeps whatever generatorParams already holds. This writes into
            // the shared params object.
            if (generatorParams.measureRegionIds.Length == 1)
            {
                region = projectManager.GetMeasurementRegion(generatorParams.measureRegionIds[0]);
                sampleProps = projectManager.GetSampleCellProperty(region.samplePropertiesID);
                generatorParams.SampleLength = sampleProps.sampleLength;
            }
            var tableName = Path.GetFileNameWithoutExtension(tablePath);
            // A tablePath of Tables/T1.dat gives the folder Tables/Compares/T1, and the compare
            // file T1_compare.dat inside it.
            var comparePath = Path.Combine(Path.GetDirectoryName(tablePath), "Compares", tableName);
            fileIO.directory.CreateDirectory(comparePath);
            Baseline table = generator.Generate(generatorParams, _measurementsFile,
                    datfileWriterFactory(Path.Combine(comparePath, tableName + "_compare.dat")));
            table.Serialize(datfileWriterFactory(this.tablePath));
        }
    }
}
