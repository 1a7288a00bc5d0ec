using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace Evrario
{
    /// <summary>
    /// An object read from the server's JSON. Subclasses tie server keys to their fields in
    /// AddMappings; Deserialise fills those fields, leaving a field whose key is absent at its
    /// default.
    /// </summary>
    [Serializable]
    public abstract class ServerObjectBase
    {
        [NonSerialized]
        private Dictionary<string, FieldInfo> m_mappings;

        /// <summary>
        /// Registers this class's keys with AddMapping. A key mapped twice keeps the later field.
        /// </summary>
        protected abstract void AddMappings();

        /// <summary>
        /// Maps a server key to the field that the expression names, e.g. () => score.
        /// </summary>
        protected void AddMapping<T>(string key, Expression<Func<T>> member)
        {
            Expression body = member.Body;
            if (body is UnaryExpression)
            {
                body = ((UnaryExpression)body).Operand;
            }
            m_mappings[key] = (FieldInfo)((MemberExpression)body).Member;
        }

        /// <summary>
        /// Sets every mapped field whose key the data holds; null values are skipped.
        /// </summary>
        public void Deserialise(Hashtable data)
        {
            if (m_mappings == null)
            {
                m_mappings = new Dictionary<string, FieldInfo>();
                AddMappings();
            }

            foreach (KeyValuePair<string, FieldInfo> mapping in m_mappings)
            {
                object value = data[mapping.Key];
                if (value != null)
                {
                    mapping.Value.SetValue(this, ConvertValue(value, mapping.Value.FieldType));
                }
            }
        }

        /// <summary>
        /// Converts parsed JSON (Hashtable, ArrayList, numbers, bool, string) to a field type:
        /// numbers, bools, strings, enums, arrays and lists, string-keyed dictionaries, nested
        /// server objects and raw Hashtables.
        /// </summary>
        private static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value) && !type.IsArray)
            {
                return value;
            }
            if (typeof(ServerObjectBase).IsAssignableFrom(type))
            {
                ServerObjectBase obj = (ServerObjectBase)Activator.CreateInstance(type);
                obj.Deserialise((Hashtable)value);
                return obj;
            }
            if (type.IsArray)
            {
                IList source = (IList)value;
                Array array = Array.CreateInstance(type.GetElementType(), source.Count);
                for (int i = 0; i < source.Count; i++)
                {
                    array.SetValue(ConvertValue(source[i], type.GetElementType()), i);
                }
                return array;
            }
            if (type.IsGenericType)
            {
                Type[] args = type.GetGenericArguments();
                object collection = Activator.CreateInstance(type);
                if (collection is IDictionary)
                {
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        ((IDictionary)collection)[entry.Key] = ConvertValue(entry.Value, args[1]);
                    }
                }
                else
                {
                    foreach (object item in (IList)value)
                    {
                        ((IList)collection).Add(ConvertValue(item, args[0]));
                    }
                }
                return collection;
            }
            if (type.IsEnum)
            {
                return value is string ? Enum.Parse(type, (string)value, true) : Enum.ToObject(type, value);
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A top-level server object with its own id and type name.
    /// </summary>
    [Serializable]
    public class ServerObjectDocument : ServerObjectBase
    {
        public string objectID;
        public string objectType;

        protected override void AddMappings()
        {
            AddMapping("id", () => objectID);
            AddMapping("object_type", () => objectType);
        }
    }

    /// <summary>
    /// Maps server type names (the "object_type" of each object) to client classes.
    /// </summary>
    public static class ServerObjectFactory
    {
        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        /// <summary>
        /// A later registration of the same name replaces the earlier one.
        /// </summary>
        public static void RegisterType<T>(string typeName) where T : ServerObjectBase, new()
        {
            s_types[typeName] = typeof(T);
        }

        public static Type GetRegisteredType(string typeName)
        {
            Type type;
            return typeName != null && s_types.TryGetValue(typeName, out type) ? type : null;
        }

        /// <summary>
        /// Builds the object for data["object_type"]; null for an unregistered type.
        /// </summary>
        public static ServerObjectBase Create(Hashtable data)
        {
            Type type = GetRegisteredType(data["object_type"] as string);
            if (type == null)
            {
                return null;
            }

            ServerObjectBase obj = (ServerObjectBase)Activator.CreateInstance(type);
            obj.Deserialise(data);
            return obj;
        }
    }
}
