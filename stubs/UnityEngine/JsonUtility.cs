// Stand-in for the Unity engine (UnityEngine): the serializer's field rules and JsonUtility, through
// Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
            Converters = { new UnityObjectConverter() },
            MaxDepth = 64
        };

        internal static readonly JsonSerializer s_serializer = JsonSerializer.Create(s_settings);

        /// <summary>Public and [SerializeField] fields only; null strings, arrays and classes are written empty.</summary>
        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "";
            }
            return JsonConvert.SerializeObject(obj, Formatting.None, s_settings);
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default(T);
            }
            // Serialization.Create makes a ScriptableObject type through CreateInstance, so such a
            // T can be read here. Unity's FromJson throws an ArgumentException for
            // ScriptableObject and MonoBehaviour types and requires FromJsonOverwrite instead.
            object obj = Serialization.Create(typeof(T));
            try
            {
                JsonConvert.PopulateObject(json, obj, s_settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            Serialization.FillNullClasses(obj, 0);
            return (T)obj;
        }
    }

    /// <summary>The engine serializer's rules: which fields are serialized and which types it handles.</summary>
    internal static class Serialization
    {
        private static readonly Dictionary<Type, List<FieldInfo>> s_fields = new Dictionary<Type, List<FieldInfo>>();

        internal static List<FieldInfo> Fields(Type type)
        {
            if (!s_fields.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>();
                if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType != typeof(Object) && type.BaseType != typeof(ValueType))
                {
                    list.AddRange(Fields(type.BaseType));
                }
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool marked = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (marked && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType))
                    {
                        list.Add(f);
                    }
                }
                s_fields[type] = list;
            }
            return list;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && IsSerializable(element);
            }
            return IsSerializableClass(t);
        }

        /// <summary>A [Serializable] class or struct of the game (not a System type, not abstract).</summary>
        internal static bool IsSerializableClass(Type t)
        {
            return !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        /// <summary>The element type of an array or List, else null.</summary>
        internal static Type ElementType(Type t)
        {
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                return t.GetElementType();
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        internal static object Create(Type t)
        {
            if (t.IsValueType)
            {
                return Activator.CreateInstance(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                return ScriptableObject.CreateInstance(t);
            }
            ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>The value that the serializer stores for a null field: "" for strings, empty arrays and
        /// lists, a default object for serializable classes; null otherwise.</summary>
        internal static object EmptyValue(Type t)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (ElementType(t) != null || IsSerializableClass(t))
            {
                return Create(t);
            }
            return null;
        }

        /// <summary>Null serializable-class fields and array/list elements become default objects.</summary>
        internal static void FillNullClasses(object obj, int depth)
        {
            if (obj == null || depth > 10)
            {
                return;
            }
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                object value = f.GetValue(obj);
                Type element = ElementType(f.FieldType);
                if (value == null && IsSerializableClass(f.FieldType) && !f.FieldType.IsValueType)
                {
                    f.SetValue(obj, Create(f.FieldType));
                    value = f.GetValue(obj);
                }
                if (value is IList list && element != null && IsSerializableClass(element))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null)
                        {
                            list[i] = Create(element);
                        }
                        FillNullClasses(list[i], depth + 1);
                    }
                }
                else if (value != null && IsSerializableClass(f.FieldType) && !f.FieldType.IsValueType)
                {
                    FillNullClasses(value, depth + 1);
                }
            }
        }
    }

    internal sealed class UnityContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            return Serialization.Fields(objectType).ConvertAll(f => (MemberInfo)f);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty p = base.CreateProperty(member, memberSerialization);
            p.Readable = true;
            p.Writable = true;
            p.ValueProvider = new EmptyingValueProvider(p.ValueProvider, p.PropertyType);
            return p;
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            JsonObjectContract c = base.CreateObjectContract(objectType);
            c.DefaultCreator = () => Serialization.Create(objectType);
            return c;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            // Serializable classes are always written as objects, even when they are enumerable.
            if (Serialization.IsSerializableClass(objectType) || objectType.IsValueType && !objectType.IsPrimitive && !objectType.IsEnum
                && objectType.Namespace == "UnityEngine")
            {
                return CreateObjectContract(objectType);
            }
            return base.CreateContract(objectType);
        }

        /// <summary>Writes null fields as the serializer stores them.</summary>
        private sealed class EmptyingValueProvider : IValueProvider
        {
            private readonly IValueProvider m_inner;
            private readonly Type m_type;

            public EmptyingValueProvider(IValueProvider inner, Type type)
            {
                m_inner = inner;
                m_type = type;
            }

            public object GetValue(object target)
            {
                return m_inner.GetValue(target) ?? Serialization.EmptyValue(m_type);
            }

            public void SetValue(object target, object value)
            {
                m_inner.SetValue(target, value);
            }
        }
    }

    /// <summary>Engine objects are written as {"instanceID":n}; a ScriptableObject given as a JSON object
    /// (as in Fields.json) is created and filled; other references read as null.</summary>
    internal sealed class UnityObjectConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Object).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            writer.WritePropertyName("instanceID");
            writer.WriteValue(Object.IsAlive((Object)value) ? value.GetHashCode() : 0);
            writer.WriteEndObject();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            // A nested JSON object with no instanceID becomes a new, populated ScriptableObject
            // here. Unity's JsonUtility does not create engine objects while reading JSON.
            if (token is JObject o && o["instanceID"] == null && typeof(ScriptableObject).IsAssignableFrom(objectType) && !objectType.IsAbstract)
            {
                ScriptableObject so = ScriptableObject.CreateInstance(objectType);
                so.name = (string)o["name"] ?? objectType.Name;
                using (JsonReader r = o.CreateReader())
                {
                    serializer.Populate(r, so);
                }
                return so;
            }
            return existingValue;
        }
    }
}
