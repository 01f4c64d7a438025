/*
 * Serializes measurement-region objects into a flat JSON object, taking each key from an attribute
 * on the property. Properties tagged with JsonRemotingProperty are written under their remoting
 * names alongside ordinary JsonProperty members. CanConvert limits the converter to
 * MeasurementRegion and its subclasses, and reading hands the loaded object back to Json.NET's
 * default mapping.
 */
using System;
using DilatometerOptionController.Attributes;
using Newtonsoft.Json;


namespace DilatometerOptionController.Records
{
    public class JsonRemotingConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(MeasurementRegion).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loads the whole object first, then converts it to the requested type. ToObject is
            // called without the outer serializer, so that serializer's converter list, including
            // this converter, is not used for the conversion.
            var obj = Newtonsoft.Json.Linq.JObject.Load(reader);

            var target = obj.ToObject(objectType);

            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var jObj = new Newtonsoft.Json.Linq.JObject();
            var objPropType = value.GetType();
            var properties = objPropType.GetProperties();

            foreach (var property in properties)
            {
                // git rid of "ghost" properties
                if (!property.CanRead) continue;

                var propVal = property.GetValue(value, null);

                object[] jsonAttribs = property.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
                object[] rmtAttribs = property.GetCustomAttributes(typeof(JsonRemotingPropertyAttribute), true);

                if (propVal == null) continue;
                // When both attributes are present, the JsonProperty name wins over the remoting
                // name. Properties with neither attribute, and null values, are left out.
                // Value-typed properties such as doubles are never null, so they are written
                // whenever they carry an attribute. JObject.Add throws if two properties resolve
                // to the same key.
                if (jsonAttribs.Length > 0)
                    jObj.Add(((JsonPropertyAttribute)jsonAttribs[0]).PropertyName,
                        Newtonsoft.Json.Linq.JToken.FromObject(propVal, serializer));
                else if (rmtAttribs.Length > 0)
                    jObj.Add(((JsonRemotingPropertyAttribute)rmtAttribs[0]).PropertyName,
                        Newtonsoft.Json.Linq.JToken.FromObject(propVal, serializer));
            }

            jObj.WriteTo(writer);
        }
    }
}
