// Stand-in for the Unity engine (UnityEngine): the base Object with the engine's fake null,
// Destroy at the end of the frame, Instantiate and the object searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId = 1;
        private readonly int m_instanceId = s_nextId++;
        internal bool m_destroyed;
        private string m_name = "";

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aAlive = IsAlive(a), bAlive = IsAlive(b);
            if (!aAlive || !bAlive)
            {
                return aAlive == bAlive;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys the object at the end of the frame (after t seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (IsAlive(obj))
            {
                EngineLoop.QueueDestroy(obj, Time.time + t);
            }
        }

        /// <summary>
        /// This stub does nothing with the target, while Unity marks it to survive the loading of a
        /// new scene.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Cloner.Instantiate(original, parent, instantiateInWorldSpace);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])FindObjectsOfType(typeof(T));
        }

        /// <summary>The live objects of the type on active objects, in creation order.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in SceneObjects.AllObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c) && IsAlive(c))
                    {
                        found.Add(c);
                    }
                }
            }
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }
    }
}
