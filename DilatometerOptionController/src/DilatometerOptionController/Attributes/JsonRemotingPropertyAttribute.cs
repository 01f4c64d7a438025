/*
 * Marks a property with the name it should carry when output; the constructor stores it and
 * PropertyName exposes it read-only.
 */
using System;

namespace DilatometerOptionController.Attributes{
    [AttributeUsage(AttributeTargets.Property)]
    class JsonRemotingPropertyAttribute : System.Attribute{
        private string m;

        public JsonRemotingPropertyAttribute(string outputName)
        {
            this.PropertyName = outputName;
        }

        public string PropertyName{
            get{ return m; }
            private set{ m = value; }
        }
    }
}
