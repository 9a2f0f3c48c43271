/*
 * Turns pointer input on a UI area into carousel commands for an IScrollable. A drag triggers next
 * or previous at most once per swipeThreshold seconds, and a press released within 0.1 seconds
 * counts as a click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI
{
    public class SkinSwipeDetector : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        public void Init (IScrollable scrollableItem)
        {
            this.scrollableItem = scrollableItem;
        }

        public void OnDrag (PointerEventData eventData)
        {
            if (lastDragAt + swipeThreshold > Time.time) {
                return;
            }
		
            lastDragAt = Time.time;
        
            // Dragging right goes to the previous item; dragging left, or with no horizontal
            // movement, goes to the next.
            if (eventData.delta.x > 0) {
                scrollableItem.OnScrollPrevious ();
            } else {
                scrollableItem.OnScrollNext ();
            }
        }

        public void OnPointerUp (PointerEventData eventData)
        {
            // Resetting this lets the first drag of the next gesture fire at once.
            lastDragAt = 0;
            if (Time.time - pointerDownAt < 0.1) {
                scrollableItem.OnScrollClick ();
            }
        }

        public void OnPointerDown (PointerEventData eventData)
        {
            pointerDownAt = Time.time;
        }
		
        [SerializeField] private float swipeThreshold;

        private IScrollable scrollableItem;
        private float lastDragAt;
        private float pointerDownAt;
    }
}
