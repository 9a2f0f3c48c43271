/*
 * Plays a particle burst where a button was clicked, moving this object to that screen point
 * through the GUI camera. When time is stopped, or for the pause button, each system is stepped by
 * hand on real time; otherwise each system emits 5 particles.
 */
using Assets.Scripts.Tools;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public class GuiParticles : MonoBehaviour
	{
		[SerializeField] ParticleSystem[] particles;
		int particlesCount;

		[SerializeField] Camera guiCamera;

		void Awake()
		{
			particlesCount = particles.Length;
		}

		void OnEnable()
		{
			EventsManager.OnButtonClicked += OnButtonClicked;
		}

		void OnDisable()
		{
			EventsManager.OnButtonClicked -= OnButtonClicked;
		}

		void OnButtonClicked(Vector2 position, CommonButton.ButtonType buttonType)
		{
			// The depth places the point 10 units past the camera's near plane.
			Vector3 spawnPoint = guiCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, guiCamera.nearClipPlane + 10f));
			transform.position = spawnPoint;

			if (Time.timeScale < 0.01f || buttonType==CommonButton.ButtonType.pause)
			{
				//if time scale == 0 (after pause) play simulated particles
				for (int i = 0; i < particlesCount; i++)
				{
					StartCoroutine(PlayUnscaledParticles(particles[i]));
				}
			}
			else
			{
				for (int i = 0; i < particlesCount; i++)
				{
					particles[i].Emit(5);
				}
			}
		}

		/// <summary>
		/// Simulate restarts from zero and runs up to t each frame, so the effect advances on
		/// unscaled time; Clear empties it once duration is reached.
		/// </summary>
		IEnumerator PlayUnscaledParticles(ParticleSystem particle)
		{
			float t = 0;
			while (t < particle.duration)
			{
				particle.Simulate(t, false, true);

				yield return null;

				t += Time.unscaledDeltaTime;
			}
			particle.Clear();
			yield break;
		}
	}
}
