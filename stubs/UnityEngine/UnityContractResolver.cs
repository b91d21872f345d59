// Stand-in part of UnityEngine.JsonUtility (Unity engine): which fields Unity serializes, as Newtonsoft.Json contracts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Public fields and [SerializeField] private fields whose type Unity can serialize: primitives, strings, enums
    /// (as numbers), [Serializable] classes and structs, Unity's value types, and arrays or lists of those. No
    /// properties, dictionaries or UnityEngine.Object references. Null strings, lists and classes are written empty.
    /// </summary>
    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        private sealed class EmptyIfNull : IValueProvider
        {
            private readonly FieldInfo field;

            public EmptyIfNull(FieldInfo field)
            {
                this.field = field;
            }

            public object GetValue(object target)
            {
                object value = field.GetValue(target);
                Type t = field.FieldType;
                if (value != null)
                {
                    return value;
                }
                if (t == typeof(string))
                {
                    return "";
                }
                if (t.IsArray)
                {
                    return Array.CreateInstance(t.GetElementType(), 0);
                }
                // A field typed as its own declaring class stays null here, whereas Unity fills it
                // with default instances nested down to its serialization depth limit of 10.
                bool creatable = t != field.DeclaringType && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
                return creatable ? Activator.CreateInstance(t, true) : null;
            }

            public void SetValue(object target, object value) => field.SetValue(target, value);
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            List<JsonProperty> properties = new List<JsonProperty>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ValueType); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType, true))
                    {
                        continue;
                    }
                    properties.Add(new JsonProperty
                    {
                        PropertyName = f.Name,
                        UnderlyingName = f.Name,
                        PropertyType = f.FieldType,
                        DeclaringType = t,
                        ValueProvider = new EmptyIfNull(f),
                        Readable = true,
                        Writable = true,
                    });
                }
            }
            return properties;
        }

        private static bool Serializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum)
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && Serializable(t.GetGenericArguments()[0], false);
            }
            string ns = t.Namespace ?? "";
            if (ns.StartsWith("System") || typeof(Object).IsAssignableFrom(t) || typeof(IDictionary).IsAssignableFrom(t)
                || typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && ns.StartsWith("UnityEngine");
        }
    }
}
