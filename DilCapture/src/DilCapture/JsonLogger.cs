/*
 * Buffers JSON text records and appends them to an output stream when WriteData is called.
 * RecordData parses each string first, and a string that fails to parse is dropped with an error
 * logged. WriteData drains the queue, tries twice to obtain a stream, and reports failure through
 * the info logger.
 */
using System;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;
using DilCapture.Interfaces;
using BRIRIREX.Logger.Interfaces;
using BRIRIREX.Stream.Interfaces;

namespace DilCapture
{

    class JsonLogger : IJsonLogger
    {
        public JsonLogger(IOutstreamProvider provider, IInfoLogger aLogger)
        {
            outstreamProvider = provider;
            errorLogger = aLogger;
            // A ConcurrentQueue backing makes records come out in the order they were added.
            dataOut = new BlockingCollection<string>(new ConcurrentQueue<string>());
        }

        public void RecordData(string jsonString)
        {
            if (ValidateJson(jsonString))
            {
                dataOut.Add(jsonString);
            }
            else
            {
                errorLogger.LogData("Invalid Json formatting, line:\n\"" + jsonString + "\"\n not written to log.");
            }
        }

        public void WriteData()
        {
            try
            {
                if (dataOut.Count > 0 )
                {
                    var written = TryWrite();
                    // The second attempt runs only when the provider gave a null stream. In that
                    // case nothing was taken, so the records stay queued for the next call.
                    if (!written)
                        written = TryWrite();
                    if (!written)
                        errorLogger.LogData("Data log write failed, could not create outstream.");
                }
            }
            catch (Exception e)
            {
                errorLogger.LogData("Data log write failed with error: " + e.Message);
            }
        }

        private bool TryWrite()
        {
            var returnValue = false;
            using (var os = outstreamProvider.ProvideStream())
            {
                if ( os != null)
                {
                    string line = "";
                    while (dataOut.TryTake(out line))
                    {
                        // Each record gets a trailing comma, so the output is a comma-separated
                        // run of values rather than one JSON document.
                        os.WriteLine(line + ",");
                    }
                    returnValue = true;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Only JsonReaderException marks a string as invalid. Any other exception is logged, but
        /// the string is still reported as valid and gets queued.
        /// </summary>
        public bool ValidateJson(string jsonCandidateString)
        {
            bool bIsValid = true;
            try
            {
                JToken.Parse(jsonCandidateString);
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                bIsValid = false;
            }
            catch (Exception e)
            {
                errorLogger.LogData(e.ToString());
            }

            return bIsValid;

        }

        private readonly BlockingCollection<string> dataOut;
        private readonly IOutstreamProvider outstreamProvider;
        private readonly IInfoLogger errorLogger;

    }
}
