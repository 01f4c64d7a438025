/*
 * Converts a Json.NET object into plain dictionaries, recursively replacing nested objects with
 * dictionaries and arrays with object arrays.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace MELSADEX.Extensions
{
    /// <summary>
    /// JObject class extensions.
    /// </summary>
    public static class JObjectExtensions
    {
        /// <summary>
        /// Converts a JSON object (JObject) to a Dictionary object.
        /// </summary>
        /// <param name="object">The JObject to convert to a Dictionary.</param>
        /// <returns>Dictionary object</returns>
        public static IDictionary<string, object> ToDictionary(this JObject @object)
        {
            var result = @object.ToObject<Dictionary<string, object>>();

            var jsonArrayKeys = result.Select(r => new { r, Key = r.Key })
                .Select(c => new { value = c.r.Value, key = c.Key })
                .Where(c => c.value != null && c.value.GetType() == typeof(JArray))
                .Select(c => c.key).ToList();

            // Scalar array elements become their raw values and object elements become
            // dictionaries, while arrays nested inside arrays stay JArray. For example,
            // [1,{"a":2}] becomes an object array holding the value 1 and a dictionary with key a.
            jsonArrayKeys.ForEach(key => result[key] = ((JArray)(result[key])).Select(x => x is JValue ? ((JValue)x).Value : x is JObject ? ToDictionary((JObject)x) : (object)x).ToArray());

            var jObjectKeys = result.Select(r => new { r, Key = r.Key })
                .Select(c => new { value = c.r.Value, key = c.Key })
                .Where(c => c.value != null && c.value.GetType() == typeof(JObject))
                .Select(c => c.key).ToList();

            // Keys are collected into lists first so that the dictionary is not modified while it
            // is being enumerated.
            jObjectKeys.ForEach(key => result[key] = ToDictionary(result[key] as JObject));

            return result;
        }
    }
}
