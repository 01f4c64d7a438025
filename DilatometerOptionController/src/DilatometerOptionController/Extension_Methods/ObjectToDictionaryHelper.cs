/*
 * Converts an object's public properties into a name-to-value dictionary, and builds a new object
 * back from such a dictionary. ToDictionary reads the properties through TypeDescriptor, turns
 * enum values into their names, and copies the result into a fresh dictionary. ToObject creates an
 * instance with its parameterless constructor and sets each key as a property by reflection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DilatometerOptionController.Extension_Methods
{
    public static class ObjectToDictionaryHelper
    {
        public static Dictionary<string, object> ToDictionary(this object source)
        {
            return new Dictionary<string, object>(source.ToDictionary<object>());
        }

        private static IDictionary<string, T> ToDictionary<T>(this object source)
        {
            // A null source ends here, because the helper always throws ArgumentNullException.
            if (source == null)
                ThrowExceptionWhenSourceArgumentIsNull();

            var dictionary = new Dictionary<string, T>();
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(source))
                AddPropertyToDictionary<T>(property, source, dictionary);
            return dictionary;
        }

        public static T ToObject<T>(this IDictionary<string, object> source)
            where T : class, new()
        {
            var someObject = new T();
            var someObjectType = someObject.GetType();

            foreach (var item in source)
            {
                // A key with no matching public property makes GetProperty return null, so
                // SetValue then throws a NullReferenceException.
                someObjectType.GetProperty(item.Key).SetValue(someObject, item.Value, null);
            }

            return someObject;
        }

        private static void AddPropertyToDictionary<T>(PropertyDescriptor property, object source, Dictionary<string, T> dictionary)
        {
            object value = property.GetValue(source);
            // Enums are stored by name, so a value Mode.Fast becomes the string "Fast".
            if (value is Enum)
            {
                value = value.ToString();
            }

            // With T as object, every non-null value passes this test; a null property value fails
            // `is T` and its key is left out.
            if (IsOfType<T>(value))
            {
                dictionary.Add(property.Name, (T)value);
            }
        }

        private static bool IsOfType<T>(object value)
        {
            return value is T;
        }

        private static void ThrowExceptionWhenSourceArgumentIsNull()
        {
            throw new ArgumentNullException("source", "Unable to convert object to a dictionary. The source object is null.");
        }
    }
}
