// Stand-in for the Unity engine (UnityEngine): Component and Behaviour.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;
        internal bool m_started;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject != null ? m_gameObject.transform : null; }
        }

        public override string name
        {
            get { return m_gameObject != null ? m_gameObject.name : base.name; }
            set
            {
                if (m_gameObject != null)
                {
                    m_gameObject.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            // Forwards to GameObject.tag, which in this stub stores any string. Unity throws when
            // the tag is not defined in the Tag Manager.
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>(false);
        }

        public T GetComponentInParent<T>()
        {
            return m_gameObject.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        /// <summary>True between the OnEnable and the OnDisable the engine sent.</summary>
        internal bool m_enabledSent;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (m_gameObject != null && m_gameObject.activeInHierarchy && m_awoken)
                {
                    if (value)
                    {
                        Lifecycle.SendEnable(this);
                    }
                    else
                    {
                        Lifecycle.SendDisable(this);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_gameObject != null && m_gameObject.activeInHierarchy; }
        }
    }
}
