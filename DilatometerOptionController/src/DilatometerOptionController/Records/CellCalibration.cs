/*
 * A sample cell's calibration: cell constant, capacitance, thermometer table id and date, plus
 * current and serial number flags. Both Serialize and Deserialize go through a
 * CellCalJsonConverter built with the file path. On reading, the converter takes the serial number
 * and the current flag or date from that path rather than from the file's contents. On writing, it
 * chooses which properties reach the file.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace DilatometerOptionController.Records
{
    /// <summary>
    /// Calibration values of a sample cell, read from and written to a .cfg file through the
    /// CellCalJsonConverter.
    /// </summary>
    [JsonObject(memberSerialization: MemberSerialization.OptIn)]
    public class CellCalibration : BaseRecord
    {
        /// <summary>
        /// isCurrent and serialNumber are fields, not properties, so the converter's property loop
        /// never writes them. On read, the converter overwrites both from the path.
        /// </summary>
        [JsonProperty("Is Current")]
        public bool isCurrent;

        [JsonProperty("Serial Number")]
        public string serialNumber;

        /// <summary>
        /// A new calibration starts as current, with a cell constant of 1.0 and the present time as
        /// its date.
        /// </summary>
        public CellCalibration()
        {
            cellConstant = 1.0;
            creationTime = DateTime.Now;
            isCurrent = true;
        }

        #region members

        /// <summary>
        /// On write the converter puts the present time here instead of this value. On read, a file
        /// not named "current" gets its date from the yyyyMMdd-HHmmss part of its name.
        /// </summary>
        [JsonProperty("Date")]
        public DateTime creationTime { get; set; }

        [JsonProperty("Cell Constant")]
        public double cellConstant { get; set; }

        [JsonProperty("Cell Capacitance")]
        public double cellCapacitance { get; set; }

        [JsonProperty("Thermometer Table ID")]
        public string thermTableID { get; set; }

        #endregion //members

        #region File I/O

        /// <summary>
        /// Write the calibration to the given file path.
        /// </summary>
        public override void Serialize(string path)
        {
            var serializer = new JsonSerializer();
            // Clearing first leaves this path-specific converter as the only one in use.
            serializer.Converters.Clear();
            serializer.Converters.Add(new CellCalJsonConverter(path));
            serializer.Formatting = Formatting.Indented;

            // StreamWriter replaces any existing file at this path.
            using (var streamWriter = new StreamWriter(path))
            {
                using (JsonWriter writer = new JsonTextWriter(streamWriter))
                {
                    serializer.Serialize(writer, this);
                }
            }
        }

        /// <summary>
        /// Read a calibration from the given file path.
        /// </summary>
        public static CellCalibration Deserialize(string path)
        {
            CellCalibration calibration;
            using (var reader = File.OpenText(path))
            {
                var serializer = new JsonSerializer();
                serializer.Converters.Clear();
                serializer.Converters.Add(new CellCalJsonConverter(path));
                // The path fixes the result: for .../A1/versions/cal_current.cfg the serial number
                // becomes A1, the grandparent folder name, and isCurrent becomes true.
                calibration = (CellCalibration)serializer.Deserialize(reader, typeof(CellCalibration));
            }
            return calibration;
        }

        #endregion // File I/O
    }
}
