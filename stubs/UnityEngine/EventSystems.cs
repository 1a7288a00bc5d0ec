// Stand-in for the Unity engine (UnityEngine.EventSystems): pointer event interfaces,
// PointerEventData, ExecuteEvents, the EventSystem.
using System;
using System.Collections.Generic;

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
    }

    public class BaseEventData
    {
        /// <summary>
        /// The eventSystem argument is dropped. Unity's BaseEventData keeps it and reads
        /// currentInputModule and selectedObject from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    /// <summary>What a pointer did; the Player and tests fill it as the engine's input module would.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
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
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_current;

        public static EventSystem current
        {
            get { return IsAlive(s_current) ? s_current : null; }
            set { s_current = value; }
        }

        /// <summary>
        /// There is no OnDisable or Update here. A disabled EventSystem stays current until it is
        /// destroyed, and no input module runs. Unity drops a disabled EventSystem from current,
        /// and its Update drives the input modules.
        /// </summary>
        private void OnEnable()
        {
            if (!IsAlive(s_current))
            {
                s_current = this;
            }
        }
    }
}
