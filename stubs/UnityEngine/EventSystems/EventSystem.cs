// Stand-in for UnityEngine.EventSystems' EventSystem, BaseEventData, PointerEventData and the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    /// <summary>The scene's event system; the start sends pointer events itself.</summary>
    public class EventSystem : UIBehaviour
    {
        /// <summary>The active event system (set when one is enabled; may be null).</summary>
        public static EventSystem current { get; set; }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }

    /// <summary>Data of an event, tied to an event system.</summary>
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            currentEventSystem = eventSystem;
        }

        public EventSystem currentEventSystem { get; }
    }

    /// <summary>A pointer event: where the pointer is, how far it moved, where it went down.</summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem)
            : base(eventSystem)
        {
        }

        /// <summary>Screen position in pixels.</summary>
        public Vector2 position { get; set; }

        /// <summary>Movement since the last event, in pixels.</summary>
        public Vector2 delta { get; set; }
    }

    /// <summary>Marks the event handler interfaces.</summary>
    public interface IEventSystemHandler
    {
    }

    /// <summary>Receives pointer-down events.</summary>
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    /// <summary>Receives pointer-up events.</summary>
    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    /// <summary>Receives drag events.</summary>
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
