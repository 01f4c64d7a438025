/*
 * Defines the JSON-backed configuration records for analysis views, user measurement regions,
 * merge inputs and probe calibrations, all opt-in so only members tagged with JsonProperty reach a
 * file. View records form a chain from the abstract ViewRecord through MeasureViewRecord and
 * ExpanCoeffViewRecord. The measurement views' Validate overrides build on MeasureViewRecord's
 * region check, and concrete views route themselves to a toolchain visitor through Accept.
 * ViewRecord writes a view.cfg file and reads one back through ViewRecordJsonConverter.
 * ProbeCalibration pairs with ProbeCalJsonConverter, which fills the serial number from the file's
 * location and can replace the stored date and current flag based on the file name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using DilatometerOptionController.Attributes;
using DilatometerOptionController.Toolchains;
using Newtonsoft.Json;

namespace DilatometerOptionController.Records
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ViewRecord : BaseRecord, IToolchainTemplate
    {
        //Public access variables.
        public string projectID;

        [JsonProperty("Name")]
        public string name { get; set; }

        [JsonProperty("Stream Starting At")] public string streamStartingAt { get; set; }

        /// <summary>
        /// ViewRecord is abstract, so Json.NET cannot create it from its own contract. Clearing the
        /// converters and registering only ViewRecordJsonConverter makes that converter responsible
        /// for producing the concrete record from the file at filePath.
        /// </summary>
        public static ViewRecord Deserialize(string filePath)
        {
            ViewRecord record;
            using (var reader = File.OpenText(filePath))
            {
                var serializer = new JsonSerializer();
                serializer.Converters.Clear();
                serializer.Converters.Add(new ViewRecordJsonConverter());

                record = (ViewRecord)serializer.Deserialize(reader, typeof(ViewRecord));
            }
            return record;
        }

        public abstract void Accept(IToolchainVisitor visitor);

        /// <summary>
        /// Here path names a directory, which is created if missing and left as is if it already
        /// exists. The record is written as indented JSON to view.cfg inside it, replacing any
        /// earlier file, using the same converter that Deserialize uses.
        /// </summary>
        public override void Serialize(string path)
        {
            Directory.CreateDirectory(path);
            var serializer = new JsonSerializer();
            serializer.Converters.Clear();
            serializer.Converters.Add(new ViewRecordJsonConverter()); 
            serializer.Formatting = Formatting.Indented;
            using (var sw = new StreamWriter(Path.Combine(path, "view.cfg")))
            using (JsonWriter writer = new JsonTextWriter(sw))
            {
                serializer.Serialize(writer, this);
            }
        }

        public abstract List<DOCError> Validate();
        /// <summary>
        /// ExpanCoeffViewRecord stores this with StringEnumConverter, so the file holds the member
        /// name, such as Relative, rather than its number.
        /// </summary>
        public enum AnalysisType { Absolute, AbsoluteWithRef, Relative, Other };
    }

    [JsonObject(MemberSerialization.OptIn)]
    public abstract class MeasureViewRecord : ViewRecord
    {
        [JsonProperty("Offset Mode")]
        public OffsetMode offsetMode { get; set; }

        [JsonProperty("Offset")]
        public double offset { get; set; }

        [JsonProperty("Measure Region IDs")]
        public string[] measureRegionIds { get; set; }

        [JsonProperty("Cell Calibration Table ID")]
        public string cellCalibrationVersionID { get; set; }
        [JsonProperty("Probe Calibration Table ID")]
        public string probeCalibrationVersionID { get; set; }

        /// <summary>
        /// Fresh measure views start with an empty region list, so Validate reports a fatal error
        /// until at least one region ID is assigned.
        /// </summary>
        protected MeasureViewRecord()
        {
            offset = 0;
            offsetMode = OffsetMode.set;
            streamStartingAt = "";
            measureRegionIds = new string[0];
        }

        public override List<DOCError> Validate()
        {
            var errorList = new List<DOCError>();
            // The null test covers a file that sets Measure Region IDs to null, which replaces the
            // empty array the constructor made.
            if (measureRegionIds == null || measureRegionIds.Length == 0)
            {
                errorList.Add(new DOCError("Measure regions must be defined for analysis.", DOCError.ErrorSeverity.Fatal));
            }
            return errorList;
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public abstract class ExpanCoeffViewRecord : MeasureViewRecord
    {
        [JsonProperty("Baseline Table ID")]
        public string baselineTableID { get; set; }
        [JsonProperty("Slope Average Size")]
        public double slopeAverage { get; set; }

        [JsonProperty("Dilation Averaging and Output Interval")]
        public double dilationAveragingAndOutputInterval { get; set; }

        [JsonProperty("Analysis Type")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public AnalysisType analysisType { get; set; }

        /// <summary>
        /// The base constructor runs first, so these two defaults add to its offset and region
        /// defaults. analysisType is left at its first member, Absolute.
        /// </summary>
        public ExpanCoeffViewRecord()
        {
            slopeAverage = 120;
            dilationAveragingAndOutputInterval = 10;
        }

        /// <summary>
        /// Adds no checks of its own, so an expansion-coefficient view fails only when
        /// MeasureViewRecord's region check fails.
        /// </summary>
        public override List<DOCError> Validate()
        {
            var errorList = new List<DOCError>();
            errorList.AddRange(base.Validate());
            return errorList;
        }

    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MagnetostrictionViewRecord : ExpanCoeffViewRecord
    {
        public MagnetostrictionViewRecord()
        {
            name = "Magnetostriction Coeff View";
        }

        public override List<DOCError> Validate()
        {
            var errorList = new List<DOCError>();
            errorList.AddRange(base.Validate());
            return errorList;
        }
        /// <summary>
        /// Double dispatch: the call resolves to the visitor's Visit overload for
        /// MagnetostrictionViewRecord, so the visitor receives the concrete type.
        /// </summary>
        public override void Accept(IToolchainVisitor visitor)
        {
            visitor.Visit(this);
        }
    }


    /// <summary>
    /// Represents a userdefined measurement region
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    class MeasurementRegion : BaseRecord
    {

        // Public access variables created by DOC.
        public string projectID { get; set; }

        [JsonProperty("Name")]
        public string name { get; set; }

        [JsonProperty("Comments")]
        public string comments { get; set; }

        /// <summary>
        /// The start and end timestamps are the only fields Validate checks.
        /// </summary>
        [JsonProperty("Start Timestamp")]
        public double startTimestamp { get; set; }

        [JsonProperty("End Timestamp")]
        public double endTimestamp { get; set; }


        /// <summary>
        /// Stored by name through StringEnumConverter on regionType, so renaming a member changes
        /// what is written to and accepted from files.
        /// </summary>
        public enum RegionType { vsH, vsT, continuous };

        [JsonProperty("Region Type"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public RegionType regionType { get; set; }


        [JsonProperty("Is User Region")]
        public bool isUserRegion { get; set; }


        /// <summary>
        /// Starting magnetic field.
        /// </summary>
        [JsonRemotingProperty("Start Field")]
        public double startField { get; set; }

        /// <summary>
        /// Ending magnetic field.
        /// </summary>
        [JsonRemotingProperty("End Field")]
        public double endField { get; set; }

        /// <summary>
        /// Starting temperature.
        /// </summary>
        [JsonRemotingProperty("Start Temperature")]
        public double startTemperature { get; set; }

        /// <summary>
        /// Ending temperature.
        /// </summary>
        [JsonRemotingProperty("End Temperature")]
        public double endTemperature { get; set; }

        /// <summary>
        /// ID of the associated sample cell properties.
        /// </summary>
        [JsonRemotingProperty("Sample Properties ID")]
        public string samplePropertiesID { get; set; }

        /// <summary>
        /// Each check is independent, so one region can collect several errors: a start of 5 and an
        /// end of -1 yield both the end-sign error and the ordering error. The sign tests use &lt;
        /// 0, so zero passes, and an equal start and end pass the ordering test.
        /// </summary>
        public List<DOCError> Validate()
        {
            var valList = new List<DOCError>();

            if (startTimestamp < 0)
            {
                valList.Add(new DOCError("Start Timestamp must be positive.", DOCError.ErrorSeverity.Fatal));
            }

            if (endTimestamp < 0)
            {
                valList.Add(new DOCError("End Timestamp must be positive.", DOCError.ErrorSeverity.Fatal));
            }

            if (startTimestamp > endTimestamp)
            {
                valList.Add(new DOCError("Start Timestamp must precede end timestamp.", DOCError.ErrorSeverity.Fatal));
            }

            return valList;
        }


        /// <summary>
        /// Uses a plain serializer with no converters registered. JSON keys with no matching
        /// serialized member are skipped instead of raising an error.
        /// </summary>
        public static MeasurementRegion Deserialize(string path)
        {
            MeasurementRegion record;
            using (var reader = File.OpenText(path))
            {
                var serializer = new JsonSerializer()
                {
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };

                record = (MeasurementRegion)serializer.Deserialize(reader, typeof(MeasurementRegion));
            }

            return record;
        }
    }

    /// <summary>
    /// One merge input: a path and the prefix paired with it, each written under its JsonProperty
    /// name.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class MergeData
    {
        [JsonProperty("Path")]
        public string path { get; set; }
        [JsonProperty("Prefix")]
        public string prefix { get; set; }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class MergedViewRecord : ViewRecord
    {
        [JsonProperty("Merge View IDs")]
        public MergeData[] viewPathParams { get; set; }

        [JsonProperty("Datfile Paths")]
        public MergeData[] datfilePathParams { get; set; }

        /// <summary>
        /// Both arrays start empty rather than null, so code iterating a new record needs no null
        /// check, although a file can still set them to null.
        /// </summary>
        public MergedViewRecord()
        {
            viewPathParams = new MergeData[0];
            datfilePathParams = new MergeData[0];
            name = "Merged View";
        }

        /// <summary>
        /// No checks are made, so a merged view always validates with an empty list, even when it
        /// has no inputs.
        /// </summary>
        public override List<DOCError> Validate()
        {
            var errorList = new List<DOCError>();
            return errorList;
        }

        public override void Accept(IToolchainVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Probe calibration record, serialized to and from its configuration file.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ProbeCalibration : BaseRecord
    {
        [JsonProperty("Date")]
        public DateTime creationTime { get; set; }
        [JsonProperty("Is Current")]
        public bool isCurrent;
        [JsonProperty("Coax Capacitance")]
        public double coaxCapacitance { get; set; }

        [JsonProperty("Serial Number")]
        public string serialNumber;

        /// <summary>
        /// These defaults are also the starting values ProbeCalJsonConverter.ReadJson gets from
        /// ToObject, before the JSON and the file name override them.
        /// </summary>
        public ProbeCalibration()
        {
            coaxCapacitance = 1.0;
            creationTime = DateTime.Now;
            isCurrent = true;
        }
        /// <summary>
        /// Unlike ViewRecord.Serialize, path is the file itself. The converter receives it too, but
        /// its WriteJson does not use it, so the file name has no effect on what is written.
        /// </summary>
        public override void Serialize(string path)
        {
            var serializer = new JsonSerializer();
            serializer.Converters.Clear();
            serializer.Converters.Add(new ProbeCalJsonConverter(path));
            serializer.Formatting = Formatting.Indented;
            using (var sw = new StreamWriter(path))
            using (JsonWriter writer = new JsonTextWriter(sw))
            {
                serializer.Serialize(writer, this);
            }
        }
        /// <summary>
        /// path both opens the file and is passed to the converter. The converter derives the
        /// serial number, and possibly the date and current flag, from where the file sits and what
        /// it is named.
        /// </summary>
        public static ProbeCalibration Deserialize(string path)
        {
            ProbeCalibration record;
            using (var reader = File.OpenText(path))
            {
                var serializer = new JsonSerializer();
                serializer.Converters.Clear();
                serializer.Converters.Add(new ProbeCalJsonConverter(path));

                record = (ProbeCalibration) serializer.Deserialize(reader, typeof(ProbeCalibration));
            }

            return record;
        }
    }

    /// <summary>
    ///  Class which overrides default JSon serialization/deserialization to allow for
    ///  the isCurrent property to be correctly stored in the configuration file
    /// </summary>
    public class ProbeCalJsonConverter : JsonConverter
    {
        /// <summary>
        /// Path of the file being read; only ReadJson uses it, to derive values that are not stored
        /// in the JSON.
        /// </summary>
        private readonly string path;
        
        public ProbeCalJsonConverter(string _path)
        {
            path = _path;
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(ProbeCalibration).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // ToObject is called without the outer serializer, so that serializer's converter
            // list, including this converter, is not used for the conversion.
            var obj = Newtonsoft.Json.Linq.JObject.Load(reader);

            var target = obj.ToObject<ProbeCalibration>();
            // Takes the name of the directory two levels above the file: for a/X/b/file.json, the
            // first GetDirectoryName gives a/X/b, the second gives a/X, and GetFileName yields X
            // as the serial number.
            target.serialNumber = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(path)));



            var timestamp = Path.GetFileNameWithoutExtension(path);
            if (timestamp != null)
            {
                // Keeps the text after the last underscore. With no underscore, LastIndexOf
                // returns -1, the removal length is 0, and the whole name is kept.
                timestamp = timestamp.Remove(0, timestamp.LastIndexOf("_", StringComparison.Ordinal) + 1);
                var culture = System.Globalization.CultureInfo.InvariantCulture;
                try
                {
                    if (timestamp == "current")
                    {
                        // A current calibration keeps the file's Date, as CalVersion lists it.
                        target.isCurrent = true;
                    }
                    else
                    {
                        // If the suffix does not match yyyyMMdd-HHmmss in the invariant culture,
                        // ParseExact throws before isCurrent is set. The empty catch then leaves
                        // both the date and the flag as ToObject produced them from the JSON.
                        target.creationTime = DateTime.ParseExact(timestamp, "yyyyMMdd-HHmmss", culture);
                        target.isCurrent = false;
                    }
                }
                catch (Exception) { }
            }
            return target;
        }

        /// <summary>
        /// Only public properties are visited, so the fields isCurrent and serialNumber never reach
        /// this loop, and a property named ID is skipped. A property is written only when it has a
        /// non-null value and a JsonProperty attribute, under that attribute's name.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var jObj = new Newtonsoft.Json.Linq.JObject();
            var objPropType = value.GetType();
            var properties = objPropType.GetProperties();

            foreach (var property in properties)
            {
                // git rid of "ghost" properties
                if (!property.CanRead) continue;
                if (property.Name == "ID") continue;
                if (property.Name == "serialNumber")
                    continue;
                if (property.Name == "isCurrent")
                    continue;

                var propVal = property.GetValue(value, null);

                object[] attribs = property.GetCustomAttributes(typeof(JsonPropertyAttribute), true);

                if (propVal == null) continue;
                if (attribs.Length <= 0) continue;
                jObj.Add(((JsonPropertyAttribute)attribs[0]).PropertyName,
                    Newtonsoft.Json.Linq.JToken.FromObject(propVal, serializer));
            }
            jObj.WriteTo(writer);
        }
    }
}
