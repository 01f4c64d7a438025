using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
namespace DilatometerOptionController.Records
{
    /// <summary>
    /// Converter for the custom making of the CellCalibration files. 
    /// Class allows the overriding of CanConvert, ReadJson, and WriteJson from the JsonConverter class.
    /// </summary>
    public class CellCalJsonConverter:JsonConverter
    {
        private readonly string path;

        #region constructor

        public CellCalJsonConverter(string _path)
        {
            path = _path;
        }

        #endregion //constructor

        #region json controller
        /// <summary>
        /// Determines whether Json can convert the given type.
        /// </summary>
        /// <param name="objectType"></param>
        /// <returns></returns>
        public override bool CanConvert(Type objectType)
        {
            // Subclasses of CellCalibration are handled too.
            return typeof(CellCalibration).IsAssignableFrom(objectType);
        }
        /// <summary>
        /// Function that reads the .cfg file as a Json object.  
        /// Sets the creation creationTime and serial number if file has “current” in title 
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objectType"></param>
        /// <param name="existingValue"></param>
        /// <param name="serializer"></param>
        /// <returns></returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jObject = Newtonsoft.Json.Linq.JObject.Load(reader);
            // ToObject without the serializer uses a default one that lacks this converter, so
            // ReadJson is not entered again.
            var calibration = jObject.ToObject<CellCalibration>();
            // The serial number is the folder two levels above the file, taken from the
            // constructor's path rather than the JSON.
            calibration.serialNumber = Path.GetFileName(Path.GetDirectoryName(Path.GetDirectoryName(path)));
            var fileName = Path.GetFileNameWithoutExtension(path);
            if (fileName != null)
            {
                fileName = fileName.Remove(0, fileName.LastIndexOf("_", StringComparison.Ordinal) + 1);
                var enUsCulture = CultureInfo.InvariantCulture;
                // Only the exact suffix "current" counts. Its creationTime stays as read from
                // Date, or the constructor's time when Date is absent.
                if (fileName == "current")
                {
                    calibration.isCurrent = true;
                }
                else
                {
                    // For dated files the timestamp in the name overrides the JSON Date. A suffix
                    // not in yyyyMMdd-HHmmss throws FormatException.
                    calibration.creationTime = DateTime.ParseExact(fileName,
                        "yyyyMMdd-HHmmss", enUsCulture);
                    calibration.isCurrent = false;
                }
            }

            return calibration;
        }

        /// <summary>
        /// Function that writes as Json to the in File.
        /// Excludes “ID”, “serialNumber”, "isCurrent" from the Json file but uses [JsonProperty] 
        /// properties to assign file variables.
        /// The creationTime is set to DateTime.Now when file is written
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="value"></param>
        /// <param name="serializer"></param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var jObject = new Newtonsoft.Json.Linq.JObject();
            var type = value.GetType();

            // Only properties are walked, so fields never reach the file. The name check keeps ID
            // out.
            foreach (PropertyInfo prop in type.GetProperties())
            {
                if (!prop.CanRead) continue;
                if (prop.Name != "ID" && prop.Name != "serialNumber" && prop.Name!="isCurrent")
                {
                    object val = prop.GetValue(value, null);
                    // Date in the file is always the write time, not the object's creationTime.
                    if (prop.Name == "creationTime")
                        val = DateTime.Now;
                    var atts = prop.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
                    // Null values and properties without JsonProperty are omitted; for example, a
                    // null thermTableID leaves no entry.
                    if (val != null)
                    {
                        if (atts.Length > 0)
                        {
                            jObject.Add(((JsonPropertyAttribute)atts[0]).PropertyName,Newtonsoft.Json.Linq.JToken.FromObject(val, serializer));
                        }
                    }
                }
            }
            jObject.WriteTo(writer);
        }
        #endregion //json controller
    }
}
