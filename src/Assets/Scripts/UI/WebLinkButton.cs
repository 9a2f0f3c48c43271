/*
 * Opens the serialized url through Application.OpenURL when the pointer is released over this
 * object. A press alone does nothing.
 */
namespace Assets.Scripts.UI
{
	using UnityEngine;
	using UnityEngine.EventSystems;

	public class WebLinkButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
		private string url;

		#region IPointerDownHandler & IPointerUpHandler

		public void OnPointerDown(PointerEventData eventData)
		{
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			Application.OpenURL(url);
		}

		#endregion
	}
}
