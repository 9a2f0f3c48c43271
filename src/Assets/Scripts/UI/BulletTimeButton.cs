/*
 * Drives slow motion and its screen tint. Collecting a slow-motion bonus plays a clock sound,
 * shows the overlay and particles, and starts a real-time countdown. Each unpaused frame eases
 * Time.timeScale toward the configured slow value while the countdown runs, and back toward 1
 * after it ends. OnGameSettingsLoaded must supply the duration and slow value. Losing all cubes
 * forces normal speed and ignores bonuses until the object is re-enabled.
 */
namespace Assets.Scripts.UI
{
	using Core;
	using Sound;
	using Tools;
	using UnityEngine;
	using UnityEngine.UI;

	public class BulletTimeButton : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem[] bulletTimeParticles;
		private int particlesCount;
		[SerializeField]
		private Image bulletTimeEffect;
		[SerializeField]
		private Color normalColor;
		[SerializeField]
		private AnimationCurve timeScaleToColor;

		private Color effectColor;
		private bool visualTimeEffectActive;
		private float slowMotionDuration;
		private float slowMotionTimeLeft;
		private float slowMotionInProgressValue;
		private int clockSound;
		private bool gameover;

		private void Awake()
		{
			clockSound = SoundManager.ClipNameToId("Clock");
			particlesCount = bulletTimeParticles.Length;
			EventsManager.OnRestart += OnRestart;

			EventsManager.OnSlowMotionBonusCollected += OnSlowMotionBonusCollected;
			EventsManager.OnAllCubesLost += OnAllCubesLost;

			effectColor = bulletTimeEffect.color;
			bulletTimeEffect.enabled = false;
		}

		private void OnDestroy()
		{
			EventsManager.OnRestart -= OnRestart;

			EventsManager.OnSlowMotionBonusCollected -= OnSlowMotionBonusCollected;
			EventsManager.OnAllCubesLost -= OnAllCubesLost;
		}

		private void OnEnable()
		{
			gameover = false;
		}

		private void OnAllCubesLost()
		{
			gameover = true;
			slowMotionTimeLeft = 0;
			Time.timeScale = 1;
		}

		private void OnRestart()
		{
			slowMotionTimeLeft = 0;
		}

		public void OnGameSettingsLoaded(GameSettingsData gameSettingsData)
		{
			slowMotionDuration = gameSettingsData.slowMotionBonusDuration;
			slowMotionInProgressValue = gameSettingsData.slowMotionValue;
			SetTimeScaleToColorFactor(slowMotionInProgressValue);
		}

		private void SetTimeScaleToColorFactor(float slowMotionValue)
		{
			var keys = timeScaleToColor.keys;
			// The curve needs at least one key. Its first key is moved to the slow time scale so
			// that this scale maps to the curve's first output, which is the full effect colour.
			keys[0].time = slowMotionValue;

			timeScaleToColor.keys = keys;
		}

		private void OnSlowMotionBonusCollected()
		{
			if (gameover)
			{
				return;
			}
			SoundManager.Play(clockSound);
			SetVisualTimeEffectActive(true);

			slowMotionTimeLeft = slowMotionDuration;
		}

		private void Update()
		{
			if (GuiController.paused)
			{
				return;
			}
			// Using unscaled delta keeps the countdown and easing at real-time speed even while
			// time itself is slowed.
			SlowMotionEffect(Time.unscaledDeltaTime);
		}

		private void SlowMotionEffect(float deltaTime)
		{
			if (visualTimeEffectActive)
			{
				bulletTimeEffect.color = Color.Lerp(effectColor, normalColor, timeScaleToColor.Evaluate(Time.timeScale));
			}
			if (slowMotionTimeLeft > 0)
			{
				// Each frame closes a deltaTime*6 fraction of the remaining gap. At 60 fps that is
				// 10% per frame.
				Time.timeScale = Mathf.Lerp(Time.timeScale, slowMotionInProgressValue, deltaTime * 6);
				slowMotionTimeLeft -= deltaTime;
			}
			else
			{
				if (Time.timeScale < 1)
				{
					Time.timeScale = Mathf.Lerp(Time.timeScale, 1, deltaTime);
				}

				// Particles stop above 0.9, but the overlay stays until above 0.99, so emission
				// ends before the tint is removed.
				if (Time.timeScale > 0.9f)
				{
					for (var i = 0; i < particlesCount; i++)
					{
						bulletTimeParticles[i].Stop();
					}
				}

				if (Time.timeScale > 0.99f)
				{
					SetVisualTimeEffectActive(false);
				}
			}
		}

		private void PlayParticles(bool play)
		{
			if (play)
			{
				for (var i = 0; i < particlesCount; i++)
				{
					bulletTimeParticles[i].Play();
				}
			}
			else
			{
				for (var i = 0; i < particlesCount; i++)
				{
					bulletTimeParticles[i].Stop();
					bulletTimeParticles[i].Clear();
				}
			}			
		}

		private void SetVisualTimeEffectActive(bool active)
		{
			// Same-state calls return early, so the per-frame false request above does not stop
			// and clear the particles on every frame.
			if (visualTimeEffectActive == active)
			{
				return;
			}
			visualTimeEffectActive = active;
			bulletTimeEffect.enabled = visualTimeEffectActive;
			PlayParticles(active);
		}
	}
}
