// Stand-in for the Unity engine (UnityEngine.EventSystems and UnityEngine.Events): pointer event
// interfaces, PointerEventData, ExecuteEvents, the EventSystem with a UI raycast, UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added at run time; they are not copied by Instantiate.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> m_listeners = new List<Delegate>();

        protected void Add(Delegate d)
        {
            m_listeners.Add(d);
        }

        protected void Remove(Delegate d)
        {
            m_listeners.Remove(d);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate d in m_listeners.ToArray())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in m_listeners.ToArray())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }

        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    /// <summary>What a pointer did; the Player and tests fill it as the engine's input module would.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    /// <summary>Sends an event to the handlers of an object, as the engine's input module does.</summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            if (result == null)
            {
                throw new ArgumentException("Invalid type: " + data.GetType() + " passed to event expecting " + typeof(T));
            }
            return result;
        }

        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

        /// <summary>Calls functor on each active and enabled component of target implementing T; true if any.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }
            bool handled = false;
            foreach (T handler in target.GetComponents<T>())
            {
                Behaviour b = handler as Behaviour;
                if (b != null && !b.isActiveAndEnabled)
                {
                    continue;
                }
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                handled = true;
            }
            return handled;
        }

        /// <summary>Executes on the first object from root upwards that handles T; returns it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
            {
                Execute(handler, eventData, callbackFunction);
            }
            return handler;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            foreach (T handler in go.GetComponents<T>())
            {
                Behaviour b = handler as Behaviour;
                if (b == null || b.isActiveAndEnabled)
                {
                    return true;
                }
            }
            return false;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_current;

        public static EventSystem current
        {
            get { return IsAlive(s_current) ? s_current : null; }
            set { s_current = value; }
        }

        private void OnEnable()
        {
            if (!IsAlive(s_current))
            {
                s_current = this;
            }
        }

        public bool IsPointerOverGameObject()
        {
            return false;
        }

        /// <summary>The graphics under the screen position that take raycasts, topmost first (last drawn in
        /// the hierarchy), like the GraphicRaycaster of a screen-space-overlay canvas.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<UI.Graphic> hits = new List<UI.Graphic>();
            Vector3[] corners = new Vector3[4];
            foreach (UI.Graphic g in Object.FindObjectsOfType<UI.Graphic>())
            {
                if (!g.raycastTarget || !g.isActiveAndEnabled || !CanvasGroup.Allow(g.transform, true))
                {
                    continue;
                }
                ((RectTransform)g.transform).GetWorldCorners(corners);
                Vector2 p = eventData.position;
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                {
                    hits.Add(g);
                }
            }
            hits.Sort((a, b) => DrawOrder(b.transform).CompareTo(DrawOrder(a.transform)));
            foreach (UI.Graphic g in hits)
            {
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject, screenPosition = eventData.position });
            }
        }

        /// <summary>The position in a depth-first walk of the scene (later draws on top).</summary>
        private static string DrawOrder(Transform t)
        {
            string key = "";
            for (; t != null; t = t.parent)
            {
                key = (t.parent == null ? t.GetInstanceID() : t.GetSiblingIndex()).ToString("D8") + "/" + key;
            }
            return key;
        }
    }
}
