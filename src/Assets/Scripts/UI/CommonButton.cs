/*
 * Pointer-driven button that reports presses to EventsManager, plays a click sound, and invokes
 * onClick on release. It can optionally sink an image while held and hide another image while
 * held. Releases within clickThreshold seconds of the last accepted release are ignored, and
 * presses in that window skip the ButtonClicked report. Init runs from Awake but may be called
 * earlier, and the inited flag makes repeat calls do nothing.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI
{
	using System.Collections;
	using Sound;
	using Tools;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	public class CommonButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[Space(5)]
		[SerializeField]
		private float clickThreshold = 0.4f;
		[SerializeField]
		private Image buttonDownImage;
		[SerializeField]
		private Image hideOnDownImage;
		[SerializeField]
		private ButtonType buttonType;

		[Space(5)]
		public UnityEngine.Events.UnityEvent onClick;

		private Vector3 notPressedPosition;
		private Vector3 pressedPosition;
		private bool hideElement;
		private bool pushAnimation;
		private bool pointerDown;
		private bool alwaysPushed;
		private int simpleClick;
		private float clickedAt;
		private bool inited;

		[HideInInspector]
		public System.Action OnEnabled = () => { };
		private Dictionary<Image, Color> defaultColors;

		public enum ButtonType
		{
			simple,
			buySkin,
			home,
			pause
		}

		private void Awake()
		{
			Init();
		}

		public void Init()
		{
			if (inited) return;
			inited = true;
			simpleClick = SoundManager.ClipNameToId("Click");
			// The optional images are checked for null only once here, so assigning them after
			// Init does not change these flags.
			hideElement = hideOnDownImage != null;
			pushAnimation = buttonDownImage != null;

			if (pushAnimation)
			{
				notPressedPosition = buttonDownImage.transform.localPosition;
				pressedPosition = notPressedPosition;
				pressedPosition.y -= 6;
			}
		}

		private void OnEnable()
		{
			OnEnabled();
		}

		public void EnableButton(bool enable)
		{
			// Colours are captured on the first call only. Images that are nearly transparent
			// (alpha under 0.1) are left out, so disabling never makes them visible.
			if (defaultColors == null)
			{
				var images = GetComponentsInChildren<Image>();
				defaultColors = new Dictionary<Image, Color>(images.Length);
				foreach (var image in images)
				{
					if (image.color.a < 0.1f) continue;
					defaultColors.Add(image, image.color);
				}
			}
			var neededColor = enable ? Color.white : Color.gray;
			foreach (var item in defaultColors)
			{
				if (enable)
				{
					item.Key.color = item.Value;
				}
				else
				{
					// Subtracting gray lowers each channel by 0.5 and alpha is then forced back to
					// 1. For example, white (1,1,1) becomes (0.5,0.5,0.5).
					var color = item.Value - Color.gray;
					color.a = 1;
					item.Key.color = color;
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			if (hideElement)
			{
				hideOnDownImage.enabled = false;
			}
			
			pointerDown = true;

			if (pushAnimation)
			{
				StartCoroutine(PushButton());
			}
			// clickedAt is set only on an accepted release, so the window is measured from the
			// last onClick call, in scaled time.
			if (clickedAt + clickThreshold > Time.time)
			{
				return;
			}
			EventsManager.ButtonClicked(eventData.position, buttonType);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (hideElement)
			{
				hideOnDownImage.enabled = true;
			}
			
			PlaySoundOnClick();

			pointerDown = false;
			if (pushAnimation)
			{
				buttonDownImage.transform.localPosition = notPressedPosition;
			}
			if (clickedAt + clickThreshold > Time.time)
			{
				return;
			}
			clickedAt = Time.time;

			onClick.Invoke();
		}

		private void PlaySoundOnClick()
		{
			switch (buttonType)
			{
				case ButtonType.simple:
					SoundManager.Play(simpleClick);
					break;
				case ButtonType.buySkin:

					break;
			}
		}

		private IEnumerator PushButton()
		{
			var t = 0.0f;

			while (t < 1.0f)
			{
				// The animation snaps back as soon as the pointer is released, unless SetAsPressed
				// is holding the button down.
				if (!pointerDown && !alwaysPushed)
				{
					buttonDownImage.transform.localPosition = notPressedPosition;
					yield break;
				}

				buttonDownImage.transform.localPosition = Vector3.Lerp(notPressedPosition, pressedPosition, t);

				yield return null;
				// t grows by 10 per second, so a full sink to 6 units below rest takes about 0.1 s
				// of scaled time.
				t += Time.deltaTime * 10;
			}

			if (pointerDown || alwaysPushed)
			{
				buttonDownImage.transform.localPosition = pressedPosition;
			}
			else
			{
				buttonDownImage.transform.localPosition = notPressedPosition;
			}
		}

		public void SetAsPressed(bool pressed)
		{
			alwaysPushed = pressed;
			buttonDownImage.transform.localPosition = pressed ? pressedPosition : notPressedPosition;
		}
	}
}
