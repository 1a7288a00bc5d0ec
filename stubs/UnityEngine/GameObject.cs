// Stand-in for the Unity engine (UnityEngine): GameObject, with activation and the component searches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        /// <summary>True for a prefab asset (never in the scene, gets no messages).</summary>
        internal bool m_asset;
        /// <summary>True when built as (or cloned from) a placeholder: added components get wired.</summary>
        internal bool m_placeholder;
        private Transform m_transform;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity's constructor adds a plain
            // Transform. So "transform as RectTransform" gives an object here where Unity would
            // give null.
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            SceneObjects.Register(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(bool asset, string name) : this(name)
        {
            m_asset = asset;
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted. Unity throws when a tag that is not defined in the Tag Manager
        /// is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_destroyed || m_asset || !m_activeSelf)
                {
                    return false;
                }
                Transform parent = m_transform.parent;
                return parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>Changes activeSelf; components of objects that become active get Awake/OnEnable,
        /// those that become inactive get OnDisable and lose their coroutines.</summary>
        public void SetActive(bool value)
        {
            if (m_activeSelf == value || m_destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            bool isActive = activeInHierarchy;
            if (!wasActive && isActive)
            {
                Lifecycle.Activate(this);
            }
            else if (wasActive && !isActive)
            {
                Lifecycle.Deactivate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return m_transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (m_placeholder)
            {
                Placeholders.Wire(c);
            }
            if (activeInHierarchy)
            {
                Lifecycle.Awaken(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && IsAlive(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(this, typeof(T), list, false, false);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            List<Component> list = new List<Component>();
            Collect(this, type, list, true, includeInactive, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(this, typeof(T), list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }

        private static void Collect<T>(GameObject go, Type type, List<T> list, bool children, bool includeInactive, bool firstOnly = false)
        {
            if (children && !includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_components)
            {
                if (type.IsInstanceOfType(c) && IsAlive(c))
                {
                    list.Add((T)(object)c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            if (!children)
            {
                return;
            }
            foreach (Transform child in go.m_transform.m_children)
            {
                Collect(child.gameObject, type, list, true, includeInactive, firstOnly);
                if (firstOnly && list.Count > 0)
                {
                    return;
                }
            }
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour && IsAlive(c))
                {
                    received |= Messages.Send(c, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public enum SendMessageOptions
    {
        /// <summary>
        /// This is the only value, so callers cannot turn off the missing-receiver error. Unity
        /// also has DontRequireReceiver.
        /// </summary>
        RequireReceiver
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        /// <summary>
        /// Only one required type can be given here. Unity's RequireComponent also has constructors
        /// for two and three types.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
