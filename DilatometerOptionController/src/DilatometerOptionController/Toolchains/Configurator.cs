/*
 * Builds the JSON configuration text for each stage of a measurement processing chain: the slicer,
 * the filter, the alpha and lambda transforms, the merge, and two transforms read verbatim from
 * template files. The overloads that take a view path look up the view record, cast it to the
 * expected record type, and pass its fields to a parameter-based overload that produces the text.
 * The slicer header writes the file paths for the baseline, reference and comparison tables under
 * the keys baseline_table_file, reference_table_file and compare_table_file. The alpha and lambda
 * transforms declare globals with those same names, so a table ID that is given to one should also
 * be given to the other. The filter configuration is built by editing a parsed JSON template; the
 * alpha, lambda and merge configurations are built by hand-writing JSON text line by line.
 */
using DilatometerOptionController.Records;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DilatometerOptionController.Toolchains
{
    static class Configurator
    {
        /// <summary>
        /// Collects the slicer arguments from the view record. Only ExpanCoeffViewRecord
        /// contributes a baseline table. Only RawDilationViewRecord and ThermExpViewRecord
        /// contribute an offset; every other view uses offset 0 with OffsetMode.set. Only
        /// ThermExpViewRecord contributes reference and comparison tables. When stream is false, no
        /// stream start is passed, so every region gets a closed time range.
        /// </summary>
        public static string GetSlicerConfiguration(IProjectManager projectManager, string viewPath, bool stream)
        {
            MeasureViewRecord measureView = (MeasureViewRecord)projectManager.GetViewRecord(viewPath);

            string refId = null;
            var thermExpView = measureView as ExpanCoeffViewRecord;
            if (thermExpView != null)
            {
                refId = thermExpView.baselineTableID;
            }

            var offset = 0.0;
            OffsetMode offsetMode = OffsetMode.set;
            var rawDilView = measureView as RawDilationViewRecord;
            var thermView = measureView as ThermExpViewRecord;
            if (rawDilView != null || thermView != null)
            {
                var dilView = (MeasureViewRecord)measureView;

                offsetMode = dilView.offsetMode;
                offset = dilView.offset;
            }

            string tblRefId = null;
            string tblCompId = null;
            var compView = measureView as ThermExpViewRecord;
            if (compView != null)
            {
                tblRefId = compView.referenceDataID;
                tblCompId = compView.comparisonReferenceID;
            }

            // Argument order matters here: tblRefId becomes the reference table, refId (the
            // baseline ID) becomes the baseline table, and tblCompId becomes the comparison table.
            return Configurator.GetSlicerConfiguration(projectManager, measureView.ID, measureView.cellCalibrationVersionID, new List<string>(measureView.measureRegionIds), offset, offsetMode, stream ? measureView.streamStartingAt : null, tblRefId, refId, tblCompId);
        }

        /// <summary>
        /// Emits one scan entry per known region, sorted by start time, each with scan_start, an
        /// optional scan_end and a header. When a stream start is given, regions ending at or after
        /// that time are left open-ended. If no region ended up open-ended, one extra open-ended
        /// scan is added starting at the stream start. Region IDs that the project manager does not
        /// know are skipped silently.
        /// </summary>
        public static string GetSlicerConfiguration(IProjectManager projectManager, string viewName, string cellCalID, List<string> regionIDs, double offset, OffsetMode offsetMode, string streamStartRegionID = null, string refTableName = null, string baseTableName = null, string compTableName = null)
        {
            var scanRegions = new JArray();
            var cellCal = projectManager.OptionIO.cellsFolder.GetRecord(cellCalID);
            var streamStart = double.MaxValue;

            // PopulateSlicerHeader builds the calibration cache path from cellCal.ID, so the ID is
            // set from the argument before any header is written.
            cellCal.ID = cellCalID;
            var sortRegions = new List<MeasurementRegion>();
            foreach (var region in regionIDs)
            {
                if (projectManager.HasMeasurementRegion(region))
                {
                    var r = projectManager.GetMeasurementRegion(region);
                    // The stream start is matched against the region's name, not its ID, and set
                    // to that region's end time. For example, with a matching region ending at
                    // 500, regions ending before 500 get a scan_end, and that region itself does
                    // not.
                    if (!String.IsNullOrEmpty(streamStartRegionID) && r.name == streamStartRegionID)
                        streamStart = r.endTimestamp;

                    sortRegions.Add(r);
                }
            }

            // The special name "Beginning of File" makes the stream start 0, so every region
            // ending at or after time 0 is written without a scan_end.
            if (!String.IsNullOrEmpty(streamStartRegionID) && streamStartRegionID == "Beginning of File")
                streamStart = 0;

            //Sort the region by start time
            sortRegions.Sort((firstPair, nextPair) => firstPair.startTimestamp.CompareTo(nextPair.startTimestamp));

            bool streamRegion = false;
            foreach (var region in sortRegions)
            {
                var scan_region = new JObject();
                scan_region.Add("scan_start", (double)region.startTimestamp);

                // With no stream requested, streamStart stays double.MaxValue, so the comparison
                // is true and each region gets its end time.
                if (region.endTimestamp < streamStart)
                {
                    scan_region.Add("scan_end", (double)region.endTimestamp);
                }
                else
                {
                    streamRegion = true;
                }

                //Form to hold the scan header, associated with a scan region
                var scan_header = new JObject();
                // A region whose sample properties ID is unknown still gets a scan entry, but its
                // scan_header is an empty object.
                if (projectManager.HasSampleCellProperty(region.samplePropertiesID))
                {
                    var cellProp = projectManager.GetSampleCellProperty(region.samplePropertiesID);
                    PopulateSlicerHeader(projectManager, offset, offsetMode, refTableName, baseTableName, compTableName, scan_header, cellCal, cellProp);
                }
                scan_region.Add("scan_header", scan_header);
                scanRegions.Add(scan_region);
            }

            //If a stream start region time was specified, we also need to specify a scan header for the stream (as a separate scan region) based on the last therm_exp cell properties
            if (!String.IsNullOrEmpty(streamStartRegionID) && !streamRegion)
            {
                //Now add the scan header for a stream of the sample without a stop condition, using the last sample cell properties
                var scan_region = new JObject();
                scan_region.Add("scan_start", (double)streamStart);

                //Find the last cell properties as of the stream start time
                SampleCellProperties cellProp = null;
                var cellProps = new List<SampleCellProperties>();
                var savedCellProps = projectManager.GetSampleCellProperties();
                foreach (var prop in savedCellProps)
                    cellProps.Add(prop.Value);

                // Properties are walked in ascending effective time, so cellProp ends as the
                // latest one in effect at the stream start. For example, with properties effective
                // at 0, 100 and 900 and a stream start of 500, the one effective at 100 is chosen.
                foreach (var prop in cellProps.OrderBy(o => o.effectiveTimestamp).ToList())
                {
                    if (prop.effectiveTimestamp <= streamStart)
                        cellProp = prop;
                    else
                        break;
                }

                var scan_header = new JObject();
                // If no properties were in effect by the stream start, the extra scan is omitted
                // entirely, not written with an empty header.
                if (cellProp != null)
                {
                    PopulateSlicerHeader(projectManager, offset, offsetMode, refTableName, baseTableName, compTableName, scan_header, cellCal, cellProp);
                    scan_region.Add("scan_header", scan_header);
                    scanRegions.Add(scan_region);
                }
            }

            var regions_for_scans = new JObject
            {
                { "view_name", viewName },
                { "scans", scanRegions }
            };

            // The run-wide time_pad is fixed at 10 for every slicer configuration.
            var run_config = new JObject()
            {
                { "time_pad", 10}
            };
            regions_for_scans.Add("run_config", run_config);

            var output = regions_for_scans.ToString();
            return output;
        }

        /// <summary>
        /// Writes one scan header. Numeric values are cast to double so the JSON holds floats, and
        /// the offset mode is written as its enum member name. The table file entries are added
        /// only for non-empty names, which matches the alpha transform declaring those globals only
        /// for non-empty IDs.
        /// </summary>
        static private void PopulateSlicerHeader(IProjectManager projectManager, double offset, OffsetMode offsetMode, string refTableName, string baseTableName, string compTableName, JObject header, CellCalibration cellCal, SampleCellProperties sampleRec)
        {
            header.Add("cell_constant", (double)cellCal.cellConstant);
            header.Add("sample_length", (double)sampleRec.sampleLength);
            header.Add("dilation_offset", (double)offset);
            header.Add("offset_mode", offsetMode.ToString());
            header.Add("rotator_angle", (double)sampleRec.rotatorAngle);
            header.Add("sample_slot", sampleRec.sampleSlot);

            // The cell's own folder is only a starting point for the path. For
            // BasePath/Calibrations/Cells/<ID>, GetParent gives the Cells folder, its Parent is
            // Calibrations, and the thermal calibration file is read from
            // Calibrations/cache/<thermTableID>.
            var calsDir = Path.Combine(projectManager.BasePath, "Calibrations", "Cells", cellCal.ID);
            System.IO.DirectoryInfo calsDirInfo = System.IO.Directory.GetParent(calsDir);
            if (calsDirInfo.Parent != null)
                header.Add("therm_cal_file", Path.Combine(calsDirInfo.Parent.FullName, "cache", cellCal.thermTableID));

            if (!String.IsNullOrEmpty(baseTableName))
                header.Add("baseline_table_file", Path.Combine(projectManager.ProjectPath, "baselines", baseTableName));
            if (!String.IsNullOrEmpty(refTableName))
                header.Add("reference_table_file", Path.Combine(projectManager.BasePath, "Standards", refTableName));
            if (!String.IsNullOrEmpty(compTableName))
                header.Add("compare_table_file", Path.Combine(projectManager.BasePath, "Standards", compTableName));
        }

        /// <summary>
        /// Returns the template file's text unchanged. A missing Templates folder or file throws
        /// from File.OpenText.
        /// </summary>
        public static string GetDilationTransformConfiguration(string systemPath)
        {
            using (StreamReader reader = File.OpenText(Path.Combine(systemPath, "Templates", "MELSADEX1.cfg")))
            {
                string str = reader.ReadToEnd();
                return str;
            }
        }

        /// <summary>
        /// Same as the dilation transform, but reads the cell-constant template.
        /// </summary>
        public static string GetImbalanceTransformConfiguration(string systemPath)
        {
            using (StreamReader reader = File.OpenText(Path.Combine(systemPath, "Templates", "MELSADEX_CellConst.cfg")))
            {
                string str = reader.ReadToEnd();
                return str;
            }
        }

        /// <summary>
        /// The view record must be an ExpanCoeffViewRecord; any other record type makes the cast
        /// throw an InvalidCastException.
        /// </summary>
        public static string GetFilterConfiguration(string systemPath, IProjectManager projectManager, string viewPath)
        {
            var expCoefView = (ExpanCoeffViewRecord)projectManager.GetViewRecord(viewPath);
            return GetFilterConfiguration(systemPath, expCoefView.dilationAveragingAndOutputInterval, expCoefView.slopeAverage);
        }

        /// <summary>
        /// Loads the GFW template and fills in the averaging parameters. A missing file or text
        /// that is not valid JSON throws, because the read and parse steps are outside the try. A
        /// template missing params or outputs, or an output missing "out", is caught by the try and
        /// yields an empty string instead.
        /// </summary>
        public static string GetFilterConfiguration(string systemPath, double dilationAveragingAndOutputInterval, double slopeAverage)
        {
            string json = "";
            var outputInterval = dilationAveragingAndOutputInterval;
            using (StreamReader reader = File.OpenText(Path.Combine(systemPath, "Templates", "GFW.cfg")))
            {
                string str = reader.ReadToEnd();
                var cfgTemplate = JObject.Parse(str);
                try
                {
                    var cfg_params = cfgTemplate["params"];
                    cfg_params["output_interval_sec"] = (double)outputInterval;
                    // Padding and buffer size follow the larger of the two windows. For example,
                    // an interval of 2 s and a slope average of 10 s give maxAvg 10, time_pad 5
                    // and row_buffer_size 40. Convert.ToInt32 rounds a fractional product to the
                    // nearest integer instead of truncating it.
                    var maxAvg = Math.Max(outputInterval, slopeAverage);

                    cfg_params["time_pad"] = (double)(maxAvg / 2);
                    cfg_params["row_buffer_size"] = System.Convert.ToInt32(maxAvg * 4.0);

                    var outputs = cfgTemplate["outputs"];
                    // Only the first output with this exact name gets the slope window. An output
                    // with a different label is left as the template has it.
                    foreach (var output in outputs)
                    {
                        string outputName = "Sample Temperature Rate (K/sec)";
                        if (output["out"].ToString() == outputName)
                        {
                            output["time_range"] = (double)slopeAverage;
                            break;
                        }
                    }

                    // The dilation rate output is averaged over the output interval, unlike the
                    // temperature rate output above, which uses the slope window.
                    foreach (var output in outputs)
                    {
                        string outputName = "Dilation Rate (ppm/sec)";
                        if (output["out"].ToString() == outputName)
                        {
                            output["time_range"] = (double)outputInterval;
                            break;
                        }
                    }
                    json = cfgTemplate.ToString();
                }
                catch (Exception)
                {
                } //Ignore exceptions
            }
            return json;
        }

        /// <summary>
        /// The view record must be a ThermExpViewRecord for this cast to succeed.
        /// </summary>
        public static string GetAlphaTransformConfiguration(IProjectManager projectManager, string viewPath)
        {
            var expCoefView = (ThermExpViewRecord)projectManager.GetViewRecord(viewPath);
            return GetAlphaTransformConfiguration(expCoefView.referenceDataID, expCoefView.baselineTableID, expCoefView.comparisonReferenceID);
        }

        /// <summary>
        /// Writes the expansion coefficient transform as hand-built JSON. The raw coefficient is
        /// the dilation rate divided by the temperature rate, and each non-empty table ID adds a
        /// matching output column, global and computation step. Optional row entries begin with a
        /// comma, because the fixed entry before them has no trailing comma.
        /// </summary>
        public static string GetAlphaTransformConfiguration(string referenceDataID, string baselineTableID, string comparisonReferenceID)
        {
            var cfgBuilder = new System.Text.StringBuilder();

            cfgBuilder.AppendLine("{");
            cfgBuilder.AppendLine("  \"register\":");
            cfgBuilder.AppendLine("  {");
            cfgBuilder.AppendLine("    \"row\":");
            cfgBuilder.AppendLine("    [");
            cfgBuilder.AppendLine("      {\"name\":\"dilation_rate\", \"in\":\"Dilation Rate (ppm/sec)\", \"out\":\"Dilation Rate (ppm/sec)\"},");
            cfgBuilder.AppendLine("      {\"name\":\"sample_temp\", \"in\":\"Sample Temperature (K)\", \"out\":\"Sample Temperature (K)\" },");
            cfgBuilder.AppendLine("      {\"name\":\"sample_temp_rate\", \"in\":\"Sample Temperature Rate (K/sec)\", \"out\":\"Sample Temperature Rate (K/sec)\" },");
            cfgBuilder.AppendLine("      {\"name\":\"th_coeff_raw\", \"out\":\"Therm Exp Coeff Raw (ppm/K)\"},");
            cfgBuilder.AppendLine("      {\"name\":\"th_coeff\", \"out\":\"Therm Exp Coeff (ppm/K)\"}");
            if (!String.IsNullOrEmpty(comparisonReferenceID))
            {
                cfgBuilder.AppendLine("      ,{\"name\":\"th_coeff_compare\", \"out\":\"Therm Exp Coeff Compare (ppm/K)\"},");
                cfgBuilder.AppendLine("      {\"name\":\"th_coeff_compare_diff\", \"out\":\"Therm Expansion Coeff Diff (%)\"}");
                cfgBuilder.AppendLine("      ,{\"name\":\"th_coeff_compare_abs_diff\", \"out\":\"Therm Expansion Coeff Diff (abs)\"}");
            }
            if (!String.IsNullOrEmpty(baselineTableID))
            {
                cfgBuilder.AppendLine("      ,{\"name\":\"th_coeff_baseline\", \"out\":\"Therm Exp Coeff Baseline (ppm/K)\"}");
            }
            if (!String.IsNullOrEmpty(referenceDataID))
            {
                cfgBuilder.AppendLine("      ,{\"name\":\"th_coeff_reference\", \"out\":\"Therm Exp Coeff Reference (ppm/K)\"}");
            }

            cfgBuilder.AppendLine("    ],");
            cfgBuilder.AppendLine("    \"global\":");
            cfgBuilder.AppendLine("    [");
            if (!String.IsNullOrEmpty(baselineTableID))
                cfgBuilder.AppendLine("      {\"name\":\"baseline_table_file\", \"in\":\"baseline_table_file\"},");
            if (!String.IsNullOrEmpty(referenceDataID))
                cfgBuilder.AppendLine("      {\"name\":\"reference_table_file\", \"in\":\"reference_table_file\"},");
            if (!String.IsNullOrEmpty(comparisonReferenceID))
                cfgBuilder.AppendLine("      {\"name\":\"compare_table_file\", \"in\":\"compare_table_file\"},");
            cfgBuilder.AppendLine("    ]");
            cfgBuilder.AppendLine("  },");
            cfgBuilder.AppendLine("  \"transform\":");
            cfgBuilder.AppendLine("  [\"sequence\",");
            // The raw coefficient is always computed first, because every later step reads
            // th_coeff_raw. For example, 0.5 ppm/s divided by 0.05 K/s gives 10 ppm/K.
            cfgBuilder.AppendLine("    [\"setrowitem\", \"th_coeff_raw\",");
            cfgBuilder.AppendLine("      [\"div\",");
            cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"dilation_rate\"],");
            cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"sample_temp_rate\"]");
            cfgBuilder.AppendLine("      ]");
            cfgBuilder.AppendLine("    ]");

            // th_coeff is chosen by which tables are present. With both tables, it is raw minus
            // the baseline, plus the reference, each interpolated at the sample temperature. With
            // only a reference, it is raw plus the reference. With only a baseline, it is raw
            // minus the baseline. With neither, it is a copy of raw.
            if (!String.IsNullOrEmpty(referenceDataID))
            {
                if (!String.IsNullOrEmpty(baselineTableID))
                {
                    cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff\",");
                    cfgBuilder.AppendLine("      [\"add\",");
                    cfgBuilder.AppendLine("        [\"sub\",");
                    cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"th_coeff_raw\"],");
                    cfgBuilder.AppendLine("          [\"interpolate\",");
                    cfgBuilder.AppendLine("            [\"getrowitemfloat\",\"sample_temp\"],");
                    cfgBuilder.AppendLine("            [\"getglobalstring\",\"baseline_table_file\"],0,2");
                    cfgBuilder.AppendLine("          ]");
                    cfgBuilder.AppendLine("        ],");
                    cfgBuilder.AppendLine("        [\"interpolate\",");
                    cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"sample_temp\"],");
                    cfgBuilder.AppendLine("          [\"getglobalstring\",\"reference_table_file\"]");
                    cfgBuilder.AppendLine("        ]");
                    cfgBuilder.AppendLine("      ]");
                    cfgBuilder.AppendLine("    ]");
                }
                else
                {
                    cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff\",");
                    cfgBuilder.AppendLine("      [\"add\",");
                    cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"th_coeff_raw\"],");
                    cfgBuilder.AppendLine("        [\"interpolate\",");
                    cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"sample_temp\"],");
                    cfgBuilder.AppendLine("          [\"getglobalstring\",\"reference_table_file\"]");
                    cfgBuilder.AppendLine("        ]");
                    cfgBuilder.AppendLine("      ]");
                    cfgBuilder.AppendLine("    ]");
                }
            }
            else if (!String.IsNullOrEmpty(baselineTableID))
            {
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff\",");
                cfgBuilder.AppendLine("      [\"sub\",");
                cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"th_coeff_raw\"],");
                cfgBuilder.AppendLine("        [\"interpolate\",");
                cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"sample_temp\"],");
                cfgBuilder.AppendLine("          [\"getglobalstring\",\"baseline_table_file\"],0,2");
                cfgBuilder.AppendLine("        ]");
                cfgBuilder.AppendLine("      ]");
                cfgBuilder.AppendLine("    ]");
            }
            else
            {
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff\",");
                cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"th_coeff_raw\"]");
                cfgBuilder.AppendLine("    ]");
            }
            // The comparison steps come after th_coeff in the sequence, because they read it. For
            // example, th_coeff 12 and a compare value of 10 give a diff of (12 - 10) / 10 * 100 =
            // 20 and an absolute diff of 2.
            if (!String.IsNullOrEmpty(comparisonReferenceID))
            {
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff_compare\",");
                cfgBuilder.AppendLine("      [\"interpolate\",");
                cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"sample_temp\"],");
                cfgBuilder.AppendLine("        [\"getglobalstring\",\"compare_table_file\"]");
                cfgBuilder.AppendLine("      ]");
                cfgBuilder.AppendLine("    ],");
                cfgBuilder.AppendLine("    [\"setrowitem\", \"th_coeff_compare_diff\",");
                cfgBuilder.AppendLine("      [\"mult\",");
                cfgBuilder.AppendLine("        [\"div\",");
                cfgBuilder.AppendLine("          [\"sub\",");
                cfgBuilder.AppendLine("            [\"getrowitemfloat\",\"th_coeff\"],");
                cfgBuilder.AppendLine("            [\"getrowitemfloat\",\"th_coeff_compare\"]");
                cfgBuilder.AppendLine("          ],");
                cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"th_coeff_compare\"]");
                cfgBuilder.AppendLine("        ],");
                cfgBuilder.AppendLine("        100.0");
                cfgBuilder.AppendLine("      ]");
                cfgBuilder.AppendLine("    ]");
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff_compare_abs_diff\",");
                cfgBuilder.AppendLine("        [\"sub\",");
                cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"th_coeff\"],");
                cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"th_coeff_compare\"]");
                cfgBuilder.AppendLine("        ]");
                cfgBuilder.AppendLine("    ]");
            }
            // These steps only record the interpolated table values as their own output columns;
            // th_coeff has already used them above.
            if (!String.IsNullOrEmpty(baselineTableID))
            {
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff_baseline\",");
                cfgBuilder.AppendLine("      [\"interpolate\",");
                cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"sample_temp\"],");
                cfgBuilder.AppendLine("        [\"getglobalstring\",\"baseline_table_file\"],0,2");
                cfgBuilder.AppendLine("      ]");
                cfgBuilder.AppendLine("    ]");
            }
            if (!String.IsNullOrEmpty(referenceDataID))
            {
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"th_coeff_reference\",");
                cfgBuilder.AppendLine("      [\"interpolate\",");
                cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"sample_temp\"],");
                cfgBuilder.AppendLine("        [\"getglobalstring\",\"reference_table_file\"]");
                cfgBuilder.AppendLine("      ]");
                cfgBuilder.AppendLine("    ]");
            }

            cfgBuilder.AppendLine("  ]");
            cfgBuilder.AppendLine("}");

            return cfgBuilder.ToString();
        }

        /// <summary>
        /// The view record must be a MagnetostrictionViewRecord; only its baseline table ID is
        /// used.
        /// </summary>
        public static string GetLambdaTransformConfiguration(IProjectManager projectManager, string viewPath)
        {
            var expCoefView = (MagnetostrictionViewRecord)projectManager.GetViewRecord(viewPath);
            return GetLambdaTransformConfiguration2(expCoefView.baselineTableID);
        }

        /// <summary>
        /// Has the same layout as the alpha transform, but works against magnetic field. The raw
        /// coefficient is the dilation rate divided by the field rate. When a baseline ID is given,
        /// the baseline is interpolated at the field value, subtracted to give mag_coeff, and also
        /// written as a separate column. With no baseline, mag_coeff is a copy of the raw value.
        /// </summary>
        public static string GetLambdaTransformConfiguration2(string baselineTableID = null)
        {
            var cfgBuilder = new System.Text.StringBuilder();

            cfgBuilder.AppendLine("{");
            cfgBuilder.AppendLine("  \"register\":");
            cfgBuilder.AppendLine("  {");
            cfgBuilder.AppendLine("    \"row\":");
            cfgBuilder.AppendLine("    [");
            cfgBuilder.AppendLine("      {\"name\":\"dilation_rate\", \"in\":\"Dilation Rate (ppm/sec)\", \"out\":\"Dilation Rate (ppm/sec)\"},");
            cfgBuilder.AppendLine("      {\"name\":\"field\", \"in\":\"Field (Oe)\", \"out\":\"Field (Oe)\" },");
            cfgBuilder.AppendLine("      {\"name\":\"field_rate\", \"in\":\"Field Rate (Oe/sec)\", \"out\":\"Field Rate (Oe/sec)\" },");
            cfgBuilder.AppendLine("      {\"name\":\"mag_coeff_raw\", \"out\":\"Magneto Coeff Raw (ppm/Oe)\"},");
            cfgBuilder.AppendLine("      {\"name\":\"mag_coeff\", \"out\":\"Magneto Coeff (ppm/Oe)\"}");
            if (!String.IsNullOrEmpty(baselineTableID))
                cfgBuilder.AppendLine("      ,{\"name\":\"mag_coeff_baseline\", \"out\":\"Magneto Coeff Baseline (ppm/Oe)\"}");

            cfgBuilder.AppendLine("    ],");
            cfgBuilder.AppendLine("    \"global\":");
            cfgBuilder.AppendLine("    [");
            if (!String.IsNullOrEmpty(baselineTableID))
                cfgBuilder.AppendLine("      {\"name\":\"baseline_table_file\", \"in\":\"baseline_table_file\"},");
            cfgBuilder.AppendLine("    ]");
            cfgBuilder.AppendLine("  },");
            cfgBuilder.AppendLine("  \"transform\":");
            cfgBuilder.AppendLine("  [\"sequence\",");
            cfgBuilder.AppendLine("    [\"setrowitem\", \"mag_coeff_raw\",");
            cfgBuilder.AppendLine("      [\"div\",");
            cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"dilation_rate\"],");
            cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"field_rate\"]");
            cfgBuilder.AppendLine("      ]");
            cfgBuilder.AppendLine("    ]");

            if (!String.IsNullOrEmpty(baselineTableID))
            {
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"mag_coeff\",");
                cfgBuilder.AppendLine("      [\"sub\",");
                cfgBuilder.AppendLine("        [\"getrowitemfloat\",\"mag_coeff_raw\"],");
                cfgBuilder.AppendLine("        [\"interpolate\",");
                cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"field\"],");
                cfgBuilder.AppendLine("          [\"getglobalstring\",\"baseline_table_file\"],0,2");
                cfgBuilder.AppendLine("        ]");
                cfgBuilder.AppendLine("      ]");
                cfgBuilder.AppendLine("    ]");
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"mag_coeff_baseline\",");
                cfgBuilder.AppendLine("        [\"interpolate\",");
                cfgBuilder.AppendLine("          [\"getrowitemfloat\",\"field\"],");
                cfgBuilder.AppendLine("          [\"getglobalstring\",\"baseline_table_file\"],0,2");
                cfgBuilder.AppendLine("        ]");
                cfgBuilder.AppendLine("    ]");
            }
            else
            {
                cfgBuilder.AppendLine("    ,[\"setrowitem\", \"mag_coeff\",");
                cfgBuilder.AppendLine("      [\"getrowitemfloat\",\"mag_coeff_raw\"]");
                cfgBuilder.AppendLine("    ]");
            }

            cfgBuilder.AppendLine("  ]");
            cfgBuilder.AppendLine("}");

            return cfgBuilder.ToString();
        }

        /// <summary>
        /// Writes a prefix for each merge source that has one, then one output entry per channel.
        /// Each output entry maps the same-named column from inputs 1 to N, where N is the number
        /// of view sources. The view record must be a MergedViewRecord.
        /// </summary>
        public static string GetMergeConfiguration(IProjectManager projectManager, string viewPath)
        {
            var mergeView = (MergedViewRecord)projectManager.GetViewRecord(viewPath);

            System.Text.StringBuilder cfgBuilder = new System.Text.StringBuilder();

            cfgBuilder.AppendLine("{");
            cfgBuilder.AppendLine("  \"params\":");
            cfgBuilder.AppendLine("  {");
            // The counter advances for every source, including those with no prefix, and runs on
            // from the view sources into the datfile sources. This keeps the numbering tied to
            // source position. For example, views with prefixes "a" and "" followed by a datfile
            // source with prefix "c" give prefix1 and prefix3.
            int i = 1;
            foreach (var v in mergeView.viewPathParams)
            {
                if (!String.IsNullOrEmpty(v.prefix))
                {
                    cfgBuilder.AppendLine("    \"prefix" + i + "\":\"" + v.prefix + "\",");
                }
                i += 1;
            }
            foreach (var v in mergeView.datfilePathParams)
            {
                if (!String.IsNullOrEmpty(v.prefix))
                {
                    cfgBuilder.AppendLine("    \"prefix" + i + "\":\"" + v.prefix + "\",");
                }
                i += 1;
            }
            cfgBuilder.AppendLine("  },");

            cfgBuilder.AppendLine("  \"outputs\":");
            cfgBuilder.AppendLine("  [");

            // add the outputs
            var sampleTemp = "    {\"out\":\"Sample Temperature (K)\"";
            var systemTemp = "    {\"out\":\"System Temperature (K)\"";
            var chamberPres = "    {\"out\":\"Chamber Pres (torr)\"";
            var field = "    {\"out\":\"Field (Oe)\"";
            // The in-numbering counts only viewPathParams, so the datfile sources get no inN
            // entries in these outputs.
            for (int j = 1; j <= mergeView.viewPathParams.Count(); j++)
            {
                sampleTemp += String.Format(", \"in{0}\":\"Sample Temperature (K)\"", j);
                systemTemp += String.Format(", \"in{0}\":\"System Temperature (K)\"", j);
                chamberPres += String.Format(", \"in{0}\":\"Chamber Pres (torr)\"", j);
                field += String.Format(", \"in{0}\":\"Field (Oe)\"", j);
            }
            sampleTemp += " },";
            systemTemp += " },";
            chamberPres += " },";
            field += " },";
            cfgBuilder.AppendLine(sampleTemp);
            cfgBuilder.AppendLine(systemTemp);
            cfgBuilder.AppendLine(chamberPres);
            cfgBuilder.AppendLine(field);
            cfgBuilder.AppendLine("  ]");
            cfgBuilder.AppendLine("}");

            return cfgBuilder.ToString();
        }
    }
}
