// Stand-in for the Unity engine: UnityEngine.EventSystems (EventSystem, event data, submit
// handlers and ExecuteEvents).
using System;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The first active and enabled EventSystem of the loaded scenes.</summary>
        public static EventSystem current => (EventSystem)FindObjectsOfType(typeof(EventSystem)).FirstOrDefault(e => ((EventSystem)e).enabled);

        /// <summary>The console device never points at UI when it clicks an object.</summary>
        public bool IsPointerOverGameObject() => false;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISubmitHandler> submitHandler { get; } = (handler, data) => handler.OnSubmit(data);

        /// <summary>Sends the event to the target's active and enabled handlers; an exception is
        /// logged. Nothing happens on an inactive object.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) {
                return false;
            }
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (T handler in handlers) {
                try {
                    functor(handler, eventData);
                }
                catch (Exception e) {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
