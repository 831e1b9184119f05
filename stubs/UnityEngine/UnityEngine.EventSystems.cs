// Stands in for Unity's event system (UnityEngine.EventSystems) so this project's code runs without
// the engine: the host's clicks, hovers and releases go through ExecuteEvents.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Unity's InputButton also has Middle, which this stub lacks.
        /// </summary>
        public enum InputButton { Left = 0, Right = 1 }

        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    /// <summary>
    /// Only four of Unity's trigger types exist here, at Unity's numbers; the EventTrigger below
    /// fires just the three pointer ones, while Unity's also handles down, up, drag, scroll and
    /// others.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerClick = 4,
        Select = 9
    }

    /// <summary> Hands each pointer event it receives to its entries of that type. </summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] private List<Entry> m_Delegates = new List<Entry>();

        public List<Entry> triggers
        {
            get { return m_Delegates; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in m_Delegates.ToList())
                if (entry.eventID == id)
                    entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);

        /// <summary>
        /// Hands the event to every active handler of type T on target. Pointer events don't reach an
        /// object held by a CanvasGroup that blocks no raycasts, as Unity's raycast wouldn't.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (!target || !target.activeInHierarchy || (eventData is PointerEventData && !ReceivesRaycasts(target)))
                return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary> The object itself or its nearest parent that handles T, as the event system picks it. </summary>
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root ? root.transform : null; t != null; t = t.parent)
                if (t.gameObject.GetComponents<T>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled))
                    return t.gameObject;
            return null;
        }

        private static bool ReceivesRaycasts(GameObject target)
        {
            // Every enabled group up to the root counts; Unity stops the walk at a group set to
            // ignore parent groups, a setting this stub's CanvasGroup lacks.
            for (var t = target.transform; t != null; t = t.parent)
                foreach (var group in t.gameObject.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.blocksRaycasts)
                        return false;
            return true;
        }
    }
}
