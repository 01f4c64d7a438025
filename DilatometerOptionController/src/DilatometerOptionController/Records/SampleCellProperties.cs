/*
 * Holds the settings for one sample cell, read from a JSON file whose keys are the quoted
 * JsonProperty names. Deserialize builds the object through the parameterless constructor, so keys
 * absent from the file keep the constructor's defaults and keys present overwrite them.
 * Deserialize does not run Validate, so the caller must call Validate afterwards and check the
 * returned list for fatal errors.
 */
using System.Collections.Generic;
using DilatometerOptionController;
using System.IO;
using Newtonsoft.Json;

namespace DilatometerOptionController.Records
{
    /// <summary>
    /// OptIn means only members marked JsonProperty are read or written.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    class SampleCellProperties : BaseRecord
    {
        [JsonProperty("Effective Timestamp")]
        public double effectiveTimestamp { get; set; }

        [JsonProperty("Description")]
        public string description { get; set; }

        [JsonProperty("Comments")]
        public string comments { get; set; }

        [JsonProperty("Sample Length")]
        public double sampleLength { get; set; }

        [JsonProperty("Sample Slot")]
        public string sampleSlot { get; set; }

        [JsonProperty("Rotator Angle")]
        public double rotatorAngle { get; set; }

        [JsonProperty("Cell Serial Number ID")]
        public string cellSerialNumberId { get; set; }

        [JsonProperty("Probe Serial Number ID")]
        public string probeSerialNumberId { get; set; }

        public SampleCellProperties()
        {
            effectiveTimestamp = 0.0;
            description = "";
            comments = "";
            sampleLength = 2.993;
            sampleSlot = "R";
            rotatorAngle = 0.0;
            cellSerialNumberId = "";
            probeSerialNumberId = "";
        }

        public List<DOCError> Validate()
        {
            // Every failed check adds its own entry, so an empty list means all checks passed.
            List < DOCError > errors = new List<DOCError>();

            // Comparison is exact and case-sensitive, so "r", "Right" or null all fail.
            if (sampleSlot != "R" && sampleSlot != "L")
            {
                errors.Add(new DOCError("Sample Slot must be either 'L' (Left) or 'R' (Right).",
                           DOCError.ErrorSeverity.Fatal));
            }

            if (string.IsNullOrEmpty(cellSerialNumberId))
            {
                errors.Add(new DOCError("Cell serial number ID must be defined.", DOCError.ErrorSeverity.Fatal));
            }

            if (string.IsNullOrEmpty(probeSerialNumberId))
            {
                errors.Add(new DOCError("Probe serial number ID must be defined.", DOCError.ErrorSeverity.Fatal));
            }

            return errors;
        }

        public static SampleCellProperties Deserialize(string filePath)
        {
            using (StreamReader sr = File.OpenText(filePath))
            {
                JsonSerializer serializer = new JsonSerializer();
                // Any key in the file that matches no property throws during deserialization
                // instead of being ignored.
                serializer.MissingMemberHandling = MissingMemberHandling.Error;

                return (SampleCellProperties)serializer.Deserialize(sr, typeof(SampleCellProperties));
            }
        }
    }
}
