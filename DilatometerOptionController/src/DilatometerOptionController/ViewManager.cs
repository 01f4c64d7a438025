/*
 * Starts and aborts view toolchains and finds the current calibration files for the project's
 * sample cell. RunView has the factory build a chain from the view path and passes it straight to
 * the toolchain manager. The calibration lookups first pick the sample-cell entry with the latest
 * effectiveTimestamp. They then search that cell's or probe's keys in the option file folders for
 * the first one matching the _current.cfg pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DilatometerOptionController.IO.Project;
using Autofac.Features.Indexed;
using BRIRIREX.Stream.Interfaces;
using DilatometerOptionController.Toolchains;
using DilatometerOptionController.Records;

namespace DilatometerOptionController
{
    //! Added ViewManager so ViewService doesn't have to do everything
    class ViewManager : IViewManager
    {
        private readonly IToolchainFactory _toolchainFactory;
        private readonly IToolchainManager _toolchainManager;

        public ViewManager(IProjectManager projectManager, IToolchainFactory toolchainFactory, IToolchainManager toolchainManager, IDilatometerOptionFileIO optionIO)
        {
            this.ProjectManager = projectManager;
            _toolchainFactory = toolchainFactory;
            _toolchainManager = toolchainManager;
            _optionIO = optionIO;
        }

        /// <summary>
        /// Public field holding the cells and probes folders that the calibration lookups search.
        /// </summary>
        public IDilatometerOptionFileIO _optionIO;

        private IProjectManager _projectManager;
        public IProjectManager ProjectManager
        {
            get { return _projectManager; }
            private set { _projectManager = value; }
        }

        /// <summary>
        /// Create toolchain from record and process asynchronously.
        /// </summary>
        public void RunView(string viewPath, bool stream)
        {
            // CreateViewToolchain returns null for a path with no record or an unsupported record
            // type, and RunToolchain reads toolchainId from its argument straight away, so the
            // path must name a supported view.
            _toolchainManager.RunToolchain(_toolchainFactory.CreateViewToolchain(viewPath, stream));
        }

        /// <summary>
        /// Abort any process associated with the view path.
        /// </summary>
        public void AbortView(string viewPath)
        {
            // The manager keys chains by toolchainId, which the factory sets to the view record's
            // ID; a key it does not hold is ignored.
            _toolchainManager.AbortToolchain(viewPath);
        }

        /// <summary>
        /// Get the sample-cell property based on the effectiveTimestamp
        /// </summary>
        private string GetCurrentSampleCellPath()
        {
            var sampleCellPairList = this.ProjectManager.GetSampleCellProperties();
            string currentsampleCellTimeStampedPath = "";

            if (sampleCellPairList != null && sampleCellPairList.Count > 0)
            {
                // Sorts the list in place by effectiveTimestamp, ascending, so the last entry is
                // the latest; entries stamped 5 and 9 give the key of the 9 entry. List.Sort is
                // unstable, so when several entries share the latest timestamp, any of them may
                // end up last.
                sampleCellPairList.Sort(delegate(KeyValuePair<string, SampleCellProperties> firstPair, KeyValuePair<string, SampleCellProperties> nextPair) { return firstPair.Value.effectiveTimestamp.CompareTo(nextPair.Value.effectiveTimestamp); });
                currentsampleCellTimeStampedPath = sampleCellPairList.Last().Key;
            }

            // Returns an empty string for a null or empty list, and both public lookups then
            // return an empty string as well.
            return currentsampleCellTimeStampedPath;
        }

        /// <summary>
        /// Get the current _current.cfg from the cell data folder based on the  effectiveTimestamp
        /// </summary>
        public String GetCurrentCellCalPath()
        {
            string currentsampleCellTimeStampedPath = GetCurrentSampleCellPath();
            string currentCellTimeStampedPath = "";

            if (currentsampleCellTimeStampedPath != "")
            {
                var currentSampleCellProperty = this.ProjectManager.GetSampleCellProperty(currentsampleCellTimeStampedPath);
                string cellSerialNumberId = currentSampleCellProperty.cellSerialNumberId;

                // The pattern is case-insensitive and anchored only at the start. The unescaped
                // dot matches any character and nothing is required after cfg, so keys such as
                // A_CURRENT.cfg and A_current.cfg.old both match.
                Regex currentPattern = new Regex("^.*_current.cfg", RegexOptions.IgnoreCase);
                IList<string> cellIDList = _optionIO.cellsFolder.GetKeys(cellSerialNumberId);

                // The first matching key in the order GetKeys returns wins; if none matches, the
                // result stays empty.
                foreach (string cellID in cellIDList)
                {
                    if (currentPattern.IsMatch(cellID))
                    {
                        currentCellTimeStampedPath = cellID;
                        break;
                    }
                }
            }

            return currentCellTimeStampedPath;
        }

        /// <summary>
        /// Get the current _current.cfg from the probe data folder based on the  effectiveTimestamp
        /// </summary>
        public String GetCurrentProbeCalPath()
        {
            string currentsampleCellTimeStampedPath = GetCurrentSampleCellPath();
            string currentProbeTimeStampedPath = "";

            if (currentsampleCellTimeStampedPath != "")
            {
                var currentSampleCellProperty = this.ProjectManager.GetSampleCellProperty(currentsampleCellTimeStampedPath);
                string probeSerialNumberId = currentSampleCellProperty.probeSerialNumberId;
                Regex currentPattern = new Regex("^.*_current.cfg", RegexOptions.IgnoreCase);
                // Applies the same matching rules as the cell lookup to the probe serial number's
                // keys in the probes folder.
                IList<string> probeIDList = _optionIO.probesFolder.GetKeys(probeSerialNumberId);

                foreach (string probeId in probeIDList)
                {
                    if (currentPattern.IsMatch(probeId))
                    {
                        currentProbeTimeStampedPath = probeId;
                        break;
                    }
                }
            }

            return currentProbeTimeStampedPath;
        }
    }
}
