// Stand-in for the engine's UI event system (UnityEngine.EventSystems): the event data handed to the
// handler interfaces, the current EventSystem and its input module. Nothing raycasts or sends pointer
// events by itself; a caller (a test) calls the handlers with the data it builds.
using UnityEngine;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The last EventSystem enabled and still enabled.</summary>
        public static EventSystem current { get; set; }

        /// <summary>The first enabled input module on this object.</summary>
        public BaseInputModule currentInputModule
        {
            get
            {
                foreach (var module in GetComponents<BaseInputModule>())
                    if (module.enabled) return module;
                return null;
            }
        }

        protected virtual void OnEnable() => current = this;

        protected virtual void OnDisable()
        {
            if (current == this) current = null;
        }
    }

    public class BaseInputModule : UIBehaviour
    {
        /// <summary>Raw wheel amount that one notch of the wheel reports.</summary>
        public float scrollDeltaPerTick = 1f;

        public virtual Vector2 ConvertPointerEventScrollDeltaToTicks(Vector2 scrollDelta) =>
            scrollDeltaPerTick > 0f ? scrollDelta / scrollDeltaPerTick : scrollDelta;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) => this.eventSystem = eventSystem;

        public EventSystem eventSystem { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position;
        /// <summary>Pointer movement since the last event, in screen pixels.</summary>
        public Vector2 delta;
        /// <summary>Wheel movement as the device reports it.</summary>
        public Vector2 scrollDelta;
        /// <summary>Whether releasing the pointer still counts as a click.</summary>
        public bool eligibleForClick;
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IScrollHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
