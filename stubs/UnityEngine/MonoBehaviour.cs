// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, ScriptableObject and the attributes
// that scripts put on their fields and classes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

        /// <summary>Starts a coroutine: it runs now up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_gameObject == null || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            m_coroutines.Add(c);
            Coroutines.Register(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_coroutines.ToArray())
            {
                c.Stop();
            }
        }

        /// <summary>Calls the named method after time seconds (scaled), while the object stays active.</summary>
        public void Invoke(string methodName, float time)
        {
            // Because the call runs as a coroutine, StopAllCoroutines cancels it here, whereas in
            // Unity only CancelInvoke does.
            StartCoroutine(InvokeLater(methodName, time));
        }

        private IEnumerator InvokeLater(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Messages.Send(this, methodName, null);
        }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Send(so, "Awake", null);
            Messages.Send(so, "OnEnable", null);
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// This stub ignores the header text, while Unity keeps it in the attribute's header field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}
