/*
 * On/off switch driven by unscaled time, so it keeps animating however Time.timeScale is set.
 * InitToggle should run before the object is enabled, because OnEnable places the knob, images and
 * label using positions that InitToggle captures. A release outside the 0.4 s window flips the
 * state, raises onClick with the new value and starts SwitchToggle. SetToggleState only stores a
 * value, and the change shows on the next enable.
 */
namespace Assets.Scripts.UI
{
	using System;
	using System.Collections;
	using Sound;
	using Tools;
	using TMPro;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;

	/// <summary>
	/// The concrete serializable subclass lets a bool-carrying UnityEvent be assigned in the
	/// Inspector.
	/// </summary>
	[Serializable]
	public class BoolEvent : UnityEngine.Events.UnityEvent<bool>
	{
	}

	public class CommonToggle : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private const float clickThreshold = 0.4f;
		[SerializeField]
		private RectTransform toggle;
		[SerializeField]
		private RectTransform buttonDownPart;
		[SerializeField]
		private TMP_Text toggleText;		
		[SerializeField]
		private RectTransform offPosition;

		private bool toggleOn;
		[Space(5)]
		[SerializeField]
		private AnimationCurve fadeCurve;
		[SerializeField]
		private AnimationCurve showCurve;
		[SerializeField]
		private AnimationCurve moveCurve;

		[SerializeField]
		private float transitionSpeed;

		[SerializeField]
		private Image toggleOnBack;
		[SerializeField]
		private Image toggleOnFront;
		[SerializeField]
		private Image toggleOffBack;
		[SerializeField]
		private Image toggleOffFront;

		[Space(5)]
		[SerializeField]
		public BoolEvent onClick;

		
		private int simpleClick;
		private CommonButton.ButtonType buttonType = CommonButton.ButtonType.simple;
		private Vector3 notPressedPosition;
		private Vector3 toggleOnPosition;
		private Vector3 toggleOffPosition;
		/// <summary>
		/// The pressed target is the local origin, so the pressed part moves toward its parent's
		/// origin instead of by a fixed offset.
		/// </summary>
		private readonly Vector3 pressedPosition = new Vector3(0, 0, 0);

		private bool hideElement;
		private bool pointerDown;
		private float clickedAt;

		public void InitToggle(bool newToggleOn)
		{
			simpleClick = SoundManager.ClipNameToId("Click");
			notPressedPosition = buttonDownPart.localPosition;
			toggleOnPosition = toggle.localPosition;
			toggleOffPosition = offPosition.localPosition;

			toggleOn = newToggleOn;
		}

		private void OnEnable()
		{
			RefreshToggleState();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			pointerDown = true;
			StartCoroutine(PushButton());
			// The press is always animated, but ButtonClicked is skipped inside the window
			// measured from the last accepted toggle.
			if (clickedAt + clickThreshold > Time.unscaledTime)
			{
				return;
			}
			EventsManager.ButtonClicked(eventData.position, buttonType);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			SoundManager.Play(simpleClick);

			pointerDown = false;
			buttonDownPart.localPosition = notPressedPosition;

			if (clickedAt + clickThreshold > Time.unscaledTime)
			{
				return;
			}
			clickedAt = Time.unscaledTime;

			// The state flips before the event, so listeners receive the new value.
			toggleOn = !toggleOn;
			onClick.Invoke(toggleOn);

			StartCoroutine(SwitchToggle());
		}

		private IEnumerator PushButton()
		{
			var t = 0.0f;

			while (t < 1.0f)
			{
				if (!pointerDown)
				{
					buttonDownPart.localPosition = notPressedPosition;
					yield break;
				}

				buttonDownPart.localPosition = Vector3.Lerp(notPressedPosition, pressedPosition, t);

				yield return null;
				t += Time.unscaledDeltaTime * 10;
			}

			if (pointerDown)
			{
				buttonDownPart.localPosition = pressedPosition;
			}
			else
			{
				buttonDownPart.localPosition = notPressedPosition;
			}
		}

		private IEnumerator SwitchToggle()
		{
			// This runs after toggleOn has flipped, so it animates from the opposite position
			// toward the new one.
			var moveFrom = toggleOn ? toggleOffPosition : toggleOnPosition;
			var moveTo = toggleOn ? toggleOnPosition : toggleOffPosition;
			var frontToFade = toggleOn ? toggleOffFront : toggleOnFront;
			var backToFade = toggleOn ? toggleOffBack : toggleOnBack;
			var frontToShow = toggleOn ? toggleOnFront : toggleOffFront;
			var backToShow = toggleOn ? toggleOnBack : toggleOffBack;

			var fadeColor = Color.white;
			var showColor = Color.white;

			var t = 0.0f;

			while (t < 1.0f)
			{
				// Separate curves map progress t (0 to 1) to blend weights, so fading out and
				// showing can have different timing.
				fadeColor.a = Mathf.Lerp(1f, 0f, fadeCurve.Evaluate(t));
				showColor.a = Mathf.Lerp(0f, 1f, showCurve.Evaluate(t));

				frontToFade.color = fadeColor;
				backToFade.color = fadeColor;
				frontToShow.color = showColor;
				backToShow.color = showColor;

				toggle.localPosition = Vector3.Lerp(moveFrom, moveTo, moveCurve.Evaluate(t));

				yield return null;
				// transitionSpeed must be above zero for the loop to end. At a speed of 2 the
				// switch takes about 0.5 s of real time.
				t += Time.unscaledDeltaTime * transitionSpeed;
			}

			// The label changes only at the end. The final assignments set the exact alpha and
			// position that the last curve sample may not have reached.
			UpdateToggleText(toggleOn);

			fadeColor.a = 0;
			showColor.a = 1;

			frontToFade.color = fadeColor;
			backToFade.color = fadeColor;
			frontToShow.color = showColor;
			backToShow.color = showColor;
			toggle.localPosition = moveTo;
		}

		public void SetToggleState(bool newToggleOn)
		{
			toggleOn = newToggleOn;
		}

		/// <summary>
		/// Produces the same end state as SwitchToggle, without the animation.
		/// </summary>
		private void RefreshToggleState()
		{
			var moveTo = toggleOn ? toggleOnPosition : toggleOffPosition;
			var frontToFade = toggleOn ? toggleOffFront : toggleOnFront;
			var backToFade = toggleOn ? toggleOffBack : toggleOnBack;
			var frontToShow = toggleOn ? toggleOnFront : toggleOffFront;
			var backToShow = toggleOn ? toggleOnBack : toggleOffBack;

			var fadeColor = Color.white;
			var showColor = Color.white;

			UpdateToggleText(toggleOn);

			fadeColor.a = 0;
			showColor.a = 1;

			frontToFade.color = fadeColor;
			backToFade.color = fadeColor;
			frontToShow.color = showColor;
			backToShow.color = showColor;
			toggle.localPosition = moveTo;
		}

		private void UpdateToggleText(bool toggleOn)
		{
			toggleText.text = toggleOn ? "On" : "Off";
		}
	}
}
