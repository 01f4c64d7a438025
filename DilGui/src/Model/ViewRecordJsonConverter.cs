/*
 * Writes view containers as flat JSON objects tagged with a "View Type" string and reads them back
 * into the matching container subclass. Both directions use the same four tag strings, so only
 * those four container types round-trip.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

//Created this class using help from: 
//https://stackoverflow.com/questions/8030538/how-to-implement-custom-jsonconverter-in-json-net-to-deserialize-a-list-of-base
//https://stackoverflow.com/questions/5225332/dynamically-enumerate-type-members-and-create-dictionary-of-key-values
namespace DilGui.Model
{
    public class ViewRecordJsonConverter : JsonConverter
    {
        /// <summary>
        /// Applies to BaseViewContainer and every type derived from it.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseViewContainer).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jObj = JObject.Load(reader);
            // The "View Type" value chooses the concrete class; a tag outside the four known
            // strings yields null.
            if (jObj["View Type"].Value<string>() == "Raw Dilation")
            {
                return jObj.ToObject<RawDilationViewContainer>();
            }
            else if (jObj["View Type"].Value<string>() == "Thermal Expansion")
            {
                return jObj.ToObject<ThermalExpansionViewContainer>();
            }
            else if (jObj["View Type"].Value<string>() == "Magnetostriction")
            {
                return jObj.ToObject<MagnetostrictionViewContainer>();
            }
            else if (jObj["View Type"].Value<string>() == "Merged")
            {
                return jObj.ToObject<MergedViewContainer>();
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            JObject recordViewProps = new JObject();
            Type viewType = value.GetType();
            // The tag is added first, and an instance of any other container type is written
            // without one.
            if (value is RawDilationViewContainer) { recordViewProps.Add("View Type", "Raw Dilation"); }
            else if (value is ThermalExpansionViewContainer) { recordViewProps.Add("View Type", "Thermal Expansion"); }
            else if (value is MagnetostrictionViewContainer) { recordViewProps.Add("View Type", "Magnetostriction"); }
            else if (value is MergedViewContainer) { recordViewProps.Add("View Type", "Merged"); }
            // Only readable public properties with a JsonProperty attribute, inherited ones
            // included, and a non-null value are written, under the attribute's name. Null
            // properties are left out entirely.
            foreach (PropertyInfo property in viewType.GetProperties())
            {
                if (!property.CanRead) { continue; }
                object propValue = property.GetValue(value, null);
                // get attributes
                var attributes = property.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
                if (propValue != null && attributes.Length > 0)
                {
                    recordViewProps.Add(((JsonPropertyAttribute)attributes[0]).PropertyName, JToken.FromObject(propValue, serializer));
                }
            }
            recordViewProps.WriteTo(writer);
        }
    }
}
