using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DilatometerOptionController.Records
{
    // Use this base class for all of those records that can be read or written as a CFG file or something similar.

    public class JsonMemberwiseEqualityObject
    {
        private class MemberwiseFunctions
        {
            public Func<object, object, bool> EqualsFunc;
            public Func<object, int> GetHashCodeFunc;
        }

        /// <summary>
        /// Holds one compiled pair per concrete type. It is filled on first construction and shared
        /// by all later instances.
        /// </summary>
        private static readonly Dictionary<Type, MemberwiseFunctions> _functions;

        static JsonMemberwiseEqualityObject()
        {
            _functions = new Dictionary<Type, MemberwiseFunctions>();
        }

        public JsonMemberwiseEqualityObject()
        {
            // only the first time this type is instantiated, generate and cache equals and getHashCode functions
            var type = GetType();
            // Equals and GetHashCode look this entry up by GetType(), so it must exist before any
            // instance is compared.
            if (!_functions.ContainsKey(type))
            {
                var funcs = new MemberwiseFunctions();
                funcs.EqualsFunc = MakeEqualsMethod(type);
                funcs.GetHashCodeFunc = MakeGetHashCodeMethod(type);
                _functions[type] = funcs;
            }
        }

        /// <summary>
        /// The hash is the XOR of GetHashCode over every public property, marked JsonProperty or
        /// not; fields are left out. A null property value hashes as 0.
        /// </summary>
        private static Func<object, int> MakeGetHashCodeMethod(Type type)
        {
            // this is the input parameter for our new method
            var thisExpression = Expression.Parameter(typeof(object), "x");

            // we need to cast the input parameter to the type we are generating this method for
            var instanceExpression = Expression.Convert(thisExpression, type);

            Expression finalExpression = null;
            // A type with no public properties leaves finalExpression null and Lambda throws.
            // BaseRecord's ID guarantees at least one.
            foreach (var propertyInfo in type.GetProperties())
            {
                // for each property on the type, add its hashcode to our final expression
                var thisPropertyExpression = Expression.Call(typeof(JsonMemberwiseEqualityObject), "HashOf", Type.EmptyTypes,
                    Expression.Convert(Expression.Property(instanceExpression, propertyInfo), typeof(object)));

                // if this is the first property, we need to create the final statement
                if (finalExpression == null)
                    finalExpression = thisPropertyExpression;
                // otherwise, we XOR this property with the instance
                else
                    finalExpression = Expression.ExclusiveOr(finalExpression, thisPropertyExpression);
            }

            // now we compile the final expression to get our working method
            var getHashCodeMethod = Expression.Lambda<Func<object, int>>(finalExpression, thisExpression).Compile();

            // for a given type, this method is now done
            return getHashCodeMethod;
        }

        /// <summary>
        /// Equality covers only public properties marked JsonProperty. Fields such as
        /// CellCalibration's isCurrent and serialNumber take no part.
        /// </summary>
        private static Func<object, object, bool> MakeEqualsMethod(Type type)
        {
            // parameters for our new Equals function
            var instanceExpression1 = Expression.Parameter(typeof(object), "x");
            var instanceExpression2 = Expression.Parameter(typeof(object), "y");

            // cast the incoming parameter to the method to the existing type
            var instance1Expression = Expression.Convert(instanceExpression1, type);
            var instance2Expression = Expression.Convert(instanceExpression2, type);

            Expression finalExpression = null;
            foreach (var propertyInfo in type.GetProperties())
            {
                // if the property is decorated with JsonProperty attribute, it will get serialized and  
                // propertyEqualityExpression will ultimately become part of the equality evaluation to return
                if (Attribute.IsDefined(propertyInfo, typeof(JsonPropertyAttribute)))
                {
                    // Expression.Equal uses the property type's == operator. Strings, doubles and
                    // DateTime compare by value; types without that operator compare by reference.
                    var propertyEqualityExpression = Expression.Equal(Expression.Property(instance1Expression, propertyInfo),
                        Expression.Property(instance2Expression, propertyInfo));
                    if (finalExpression == null)
                        finalExpression = propertyEqualityExpression;
                    else
                        finalExpression = Expression.AndAlso(finalExpression, propertyEqualityExpression);
                }
            }

            // the last expression will set us up to compare the this instance with the instance to which we are comparing
            finalExpression = Expression.Condition(
                Expression.TypeIs(instanceExpression2, type),
                finalExpression,
                Expression.Equal(instanceExpression1, instanceExpression2));

            var equalsMethod = Expression.Lambda<Func<object, object, bool>>(finalExpression, instanceExpression1, instanceExpression2).Compile();

            return equalsMethod;
        }

        private static int HashOf(object value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        public override int GetHashCode()
        {
            return _functions[GetType()].GetHashCodeFunc(this);
        }

        public override bool Equals(object obj)
        {
            return _functions[GetType()].EqualsFunc(this, obj);
        }
    }

    public class BaseRecord : JsonMemberwiseEqualityObject
    {
        [JsonProperty("ID")]
        public string ID { get; set; }

        public virtual void Serialize(string path)
        {
            var JSONSerialize = new JsonSerializer();
            JSONSerialize.Formatting = Formatting.Indented;

            using (var streamwriter = new StreamWriter(path + "//" + ID + ".cfg"))
            using (JsonWriter writer = new JsonTextWriter(streamwriter))
            {
                JSONSerialize.Serialize(writer, this);
            }
        }

        public T ShallowCopy<T>() where T : BaseRecord
        {
            // Members are copied by reference, so arrays and objects stay shared with the
            // original. Asking for a T the object is not an instance of throws
            // InvalidCastException.
            return (T)this.MemberwiseClone();
        }
    }
}
