/*
 * Builds one flat JSON object from key/value pairs whose values are strings, integers or floating
 * types. Append writes a comma before every pair but the first and formats the value by its static
 * type. ToString closes the brace and returns the text, so it is meant to be called once, after
 * the last Append.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Globalization;

namespace DilCapture
{
    using BRIRIREX.Logger.Interfaces;

    class JsonStringBuilder
    {
        public class UnsupportedTypeException : Exception
        {
            public UnsupportedTypeException(string message) : base(message)
            {

            }
        }

        public JsonStringBuilder()
        {
            stringBuilder = new StringBuilder("{");
        }

        public void Append<T>(string key, T data)
        {
           
            // The check uses T, not the runtime type. Append("x", true) throws, and so does an int
            // passed as object.
            if( typeof(string) != typeof(T) && !IntegerTypes.Contains(typeof(T)) && !RealTypes.Contains(typeof(T)))
            {
                throw new UnsupportedTypeException("Unsupporter type: " + typeof(T).ToString());
            }
                    
            // init stays true until the first pair is written, which keeps a comma from appearing
            // straight after "{".
            if (!init)
                stringBuilder.Append(",");


            stringBuilder.Append("\"");
            // The key is written as given, without escaping.
            stringBuilder.Append(key);
            stringBuilder.Append("\":");
            if (typeof(string) == typeof(T))
            {
                stringBuilder.Append("\"" + EscapeJson(data as string) + "\"");
            }
            else if (IntegerTypes.Contains(typeof(T)))
            {
                stringBuilder.Append(String.Format("{0}", data));
            }
            else if (RealTypes.Contains(typeof(T)))
            {
                // The "R" format round-trips float and double values, and InvariantCulture makes
                // the decimal point '.'. Decimal uses plain "{0}" instead of "R".
                stringBuilder.Append(String.Format(CultureInfo.InvariantCulture, typeof(T) == typeof(Decimal) ? "{0}" : "{0:R}", data));
            }

            init = false;
        }

        /// <summary>
        /// Each call appends another "}", so a second call returns text ending in "}}".
        /// </summary>
        public override string ToString()
        {
            stringBuilder.Append("}");

            return stringBuilder.ToString();
        }

        private static string EscapeJson(string value)
        {
            // A null string is written as an empty quoted string.
            if (value == null)
                return "";
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private StringBuilder stringBuilder;
        private bool init = true;
        HashSet<Type> RealTypes = new HashSet<Type>() { typeof(Decimal), typeof(float), typeof(double) };
        HashSet<Type> IntegerTypes = new HashSet<Type>() { typeof(Byte), typeof(SByte), typeof(UInt16), typeof(UInt32), typeof(UInt64), typeof(Int16), typeof(Int32), typeof(Int64) }; 
    }
}
