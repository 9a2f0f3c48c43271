/*
 * Tab-like button that shows or hides its inlayItems and tints its image, and keeps other
 * InlayButtons in step through EventsManager. An accepted release broadcasts InlayButtonClick and
 * flips this button's state. Every other subscribed InlayButton flips on the broadcast too. With
 * two buttons that start in opposite states, exactly one stays active.
 */
namespace Assets.Scripts.UI
{
	using Sound;
	using Tools;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class InlayButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private const float clickThreshold = 0.4f;

		[SerializeField]
		private Image inlayImage;
		[SerializeField]
		private Color activeInlayColor;
		[SerializeField]
		private Color inactiveInlayColor;
		[SerializeField]
		private bool defaultInlay;

		[Space(10)]
		[SerializeField]
		private GameObject[] inlayItems;
		private int inlayItemsCount;
		private bool inlayActive;
		private int simpleClick;
		
		private float clickedAt;

		private void Awake()
		{
			simpleClick = SoundManager.ClipNameToId("Click");
			inlayItemsCount = inlayItems.Length;
			inlayActive = defaultInlay;
			SetInlayActive(inlayActive);

			EventsManager.OnInlayButtonClick += OnInlayButtonClick;
		}

		private void OnDestroy()
		{
			EventsManager.OnInlayButtonClick -= OnInlayButtonClick;
		}

		private void OnInlayButtonClick(InlayButton inlayButton)
		{
			// The sender ignores its own broadcast, because it flips itself after raising the
			// event.
			if (this == inlayButton)
			{
				return;
			}
			inlayActive = !inlayActive;
			SetInlayActive(inlayActive);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// The window is 0.4 s of scaled time measured from the last accepted release, and
			// presses inside it are not reported.
			if (clickedAt + clickThreshold > Time.time)
			{
				return;
			}
			EventsManager.ButtonClicked(eventData.position, CommonButton.ButtonType.simple);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (clickedAt + clickThreshold > Time.time)
			{
				return;
			}
			clickedAt = Time.time;
			SoundManager.Play(simpleClick);

			EventsManager.InlayButtonClick(this);

			inlayActive = !inlayActive;
			SetInlayActive(inlayActive);
		}

		private void SetInlayActive(bool active)
		{
			inlayImage.color = active ? activeInlayColor : inactiveInlayColor;
			if (active)
			{
				// The active button is moved last among its siblings, so it draws above the
				// others.
				transform.SetAsLastSibling();
			}
			for (var i = 0; i < inlayItemsCount; i++)
			{
				inlayItems[i].SetActive(active);
			}
		}
	}
}
