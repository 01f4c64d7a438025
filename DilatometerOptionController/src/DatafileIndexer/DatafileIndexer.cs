using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DilatometerOptionController;
using Access = DatfileRecordAccess.DatfileRecordAccess;

namespace DatafileIndexer
{
    internal class IndexPaths
    {
        public IndexPaths(string datfile, string index)
        {
            Datfile = datfile;
            Index = index;
        }

        public string Datfile { get; private set; }
        public string Index { get; private set; }
    }

    /// <summary>
    /// Keeps a raw data file's index up to date while a project is open: about once a second it
    /// appends a record (time, byte offset) for every finished line with a "time" written since the
    /// last pass, going on from the last indexed line, or from the start when the index is missing.
    /// The index file is created with its first record.
    /// </summary>
    internal class DatafileIndexer : IDatafileIndexer
    {
        private readonly IndexPaths paths;
        private readonly IDOCErrorLogger logger;
        private CancellationTokenSource tokenSource;
        private Task task;

        public DatafileIndexer(IndexPaths paths, IDOCErrorLogger logger)
        {
            this.paths = paths;
            this.logger = logger;
        }

        public void StartIndexing()
        {
            tokenSource = new CancellationTokenSource();
            var ct = tokenSource.Token;
            task = Task.Factory.StartNew(() => Service(ct), TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Returns once the background pass has ended; calling it again does nothing more.
        /// </summary>
        public void StopIndexing()
        {
            if (tokenSource == null) return;
            tokenSource.Cancel();
            task.Wait();
        }

        private void Service(CancellationToken ct)
        {
            long position = -1;
            while (!ct.IsCancellationRequested)
            {
                try
                {
                    if (File.Exists(paths.Datfile))
                    {
                        if (position < 0) position = ResumePosition();
                        position = IndexNewLines(position);
                    }
                }
                catch (Exception e)
                {
                    logger.LogError(new DOCError("Indexing " + paths.Datfile + " failed: " + e.Message,
                        DOCError.ErrorSeverity.Informational));
                }
                ct.WaitHandle.WaitOne(1000);
            }
        }

        /// <summary>
        /// Just past the line of the last index record, or 0 without an index.
        /// </summary>
        private long ResumePosition()
        {
            if (!File.Exists(paths.Index)) return 0;
            using (var index = new BinaryReader(Access.OpenShared(paths.Index)))
            using (var data = Access.OpenShared(paths.Datfile))
            {
                if (index.BaseStream.Length < Access.RecordSize) return 0;
                index.BaseStream.Seek(-8, SeekOrigin.End);
                data.Seek(index.ReadInt64(), SeekOrigin.Begin);
                int b;
                while ((b = data.ReadByte()) != -1 && b != '\n') { }
                return data.Position;
            }
        }

        /// <summary>
        /// Indexes the finished lines from position on and returns where the first unfinished one
        /// starts.
        /// </summary>
        private long IndexNewLines(long position)
        {
            var records = new List<KeyValuePair<double, long>>();
            using (var data = new BufferedStream(Access.OpenShared(paths.Datfile)))
            {
                data.Seek(position, SeekOrigin.Begin);
                var line = new MemoryStream();
                long lineStart = position;
                int b;
                while ((b = data.ReadByte()) != -1)
                {
                    position++;
                    if (b != '\n')
                    {
                        line.WriteByte((byte)b);
                        continue;
                    }
                    var time = Access.TimeOf(Encoding.UTF8.GetString(line.ToArray()));
                    if (time.HasValue) records.Add(new KeyValuePair<double, long>(time.Value, lineStart));
                    line.SetLength(0);
                    lineStart = position;
                }
                position = lineStart;
            }
            if (records.Count == 0) return position;
            using (var index = new BinaryWriter(new FileStream(paths.Index, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete)))
            {
                foreach (var record in records)
                {
                    index.Write(record.Key);
                    index.Write(record.Value);
                }
            }
            return position;
        }
    }
}
