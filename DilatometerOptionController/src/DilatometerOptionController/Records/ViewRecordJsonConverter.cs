/*
 * Reads and writes ViewRecord objects as JSON, using a "View Type" key to record which concrete
 * subclass an object is. WriteJson emits that key followed by every non-null public property
 * carrying a JsonProperty attribute. ReadJson loads the object, reads the key and hands the whole
 * object to the matching subclass for ordinary deserialization. The four type strings must match
 * in both methods for a round trip to restore the same subclass.
 */
using System;
using DilatometerOptionController.Toolchains;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace DilatometerOptionController.Records
{
    public class ViewRecordJsonConverter : JsonConverter 
    {
        public override bool CanConvert(Type objectType)
        {
            // Matches ViewRecord itself and every subclass of it.
            return typeof(ViewRecord).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            JObject jo = JObject.Load(reader);
            if (jo["View Type"].Value<string>() == "Raw Dilation")
            {
                return jo.ToObject<RawDilationViewRecord>();
            }
            else if (jo["View Type"].Value<string>() == "Thermal Expansion")
            {
                return jo.ToObject<ThermExpViewRecord>();
            }
            else if (jo["View Type"].Value<string>() == "Magnetostriction")
            {
                return jo.ToObject<MagnetostrictionViewRecord>();
            }
            else if (jo["View Type"].Value<string>() == "Merged")
            {
                return jo.ToObject<MergedViewRecord>();
            }

            // An unrecognised View Type value yields null rather than an exception.
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject jo = new JObject();
            Type type = value.GetType();

            // Other ViewRecord types get no View Type key.
            if (value is RawDilationViewRecord)
            {
                jo.Add("View Type", "Raw Dilation");
            }
            else if (value is ThermExpViewRecord)
            {
                jo.Add("View Type", "Thermal Expansion");
            }
            else if (value is MagnetostrictionViewRecord)
            {
                jo.Add("View Type", "Magnetostriction");
            }
            else if (value is MergedViewRecord)
            {
                jo.Add("View Type", "Merged");
            }

            // GetProperties returns public properties, including those declared on base classes,
            // so base-class fields are written too, under each attribute's name, with null values
            // skipped.
            foreach (PropertyInfo prop in type.GetProperties())
            {
                if (prop.CanRead)
                {
                    object propVal = prop.GetValue(value, null);
                    var attributes = prop.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
                    if (propVal != null && attributes.Length > 0)
                    {
                        // Passing the serializer keeps its settings and converters for nested
                        // values.
                        jo.Add(((JsonPropertyAttribute)attributes[0]).PropertyName, JToken.FromObject(propVal, serializer));
                    }
                }
            }
            jo.WriteTo(writer);
        }
    }
}
