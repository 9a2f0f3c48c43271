/*
 * Passes UI pointer events to PlayerController: drag movement is scaled to a fraction of the
 * screen width before MoveHorizontal, and on release the raw last delta goes to RoundToLine.
 */
using Assets.Scripts.Tools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Player
{
   public class PlayerInputListener : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
   {
      private PlayerController   playerController;
      private float              inverseScreenWidth;

      private void Start()
      {
         // The width is read once at Start. For example, a 54 px drag on a 1080 px wide screen
         // becomes 0.05.
         inverseScreenWidth = 1f / Screen.width;
         playerController = PlayerController.Instance;
      }

      public void OnDrag(PointerEventData eventData)
      {
         playerController.MoveHorizontal(eventData.delta.x * inverseScreenWidth);
      }

      public void OnPointerUp(PointerEventData eventData)
      {
         playerController.RoundToLine(eventData.delta.x);
      }

      public void OnPointerDown(PointerEventData eventData) {}
   }
}
