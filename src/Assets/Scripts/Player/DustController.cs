/*
 * Keeps a set of dust particle systems at the tower base body's position every frame. When all
 * cubes are lost, their start speed and z force fade to zero over about half a second, and then
 * the systems stop. A game start or revive cancels that fade, recolors the systems for the current
 * stage, restores the default speeds and plays them again. Defaults are read once from the first
 * system and then applied to every system.
 */
using System.Collections;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Player
{
    public class DustController : MonoBehaviour
    {
        [SerializeField] private ParticleSystem[] particles;

        private Transform playerRootTransform;
        private int particlesCount;
        private float defaultForceOverLifetime;
        private float defaultParticlesStartSpeed;
        private Coroutine turnOffParticles;

        private void Awake()
        {
            playerRootTransform = Singleton<PlayerTowerController>.Instance.GetBaseBody().transform;
            particlesCount = particles.Length;

            EventsManager.OnAllCubesLost+=OnAllCubesLost;
            EventsManager.OnStartGame+=OnRestart;
            EventsManager.OnRevive+=OnRestart;
            EventsManager.OnPlayerEnteredNextTheme+=OnPlayerEnteredNextTheme;

            var particle = particles[0];
            // Requires at least one system. The theme recolor additionally indexes a second one.
            defaultForceOverLifetime = particle.forceOverLifetime.z.constantMax;
            defaultParticlesStartSpeed = particle.startSpeed;
        }

        private void OnDisable()
        {
            EventsManager.OnAllCubesLost-=OnAllCubesLost;
            EventsManager.OnStartGame-=OnRestart;
            EventsManager.OnRevive-=OnRestart;
            EventsManager.OnPlayerEnteredNextTheme-=OnPlayerEnteredNextTheme;
        }

        private void OnPlayerEnteredNextTheme()
        {
            var currentStage = ThemesLocator.GetCurrentStageData();
            
            // Index 0 takes the light dust color and index 1 the regular dust color. Any further
            // systems keep their colors.
            particles[0].startColor = currentStage.dustLightParticlesColor;
            particles[1].startColor = currentStage.dustParticlesColor;
        }

        private void OnAllCubesLost()
        {
            // The handle is stored so that a restart can cancel the fade.
            turnOffParticles = StartCoroutine(TurnOffParticles());
        }
        
        private void OnRestart()
        {
            // Without this, a fade still running would stop the systems right after they were
            // restarted.
            if(turnOffParticles!=null)
                StopCoroutine(turnOffParticles);
            
            OnPlayerEnteredNextTheme();
            ResetParticlesSpeed();
            PlayParticles(true);
        }

        public void StopParticlesImmediatly()
        {
            for (int i = 0; i < particlesCount; i++)
            {
                particles[i].Stop();
                // Clear also removes particles that are already alive. A plain stop lets them
                // finish.
                particles[i].Clear();
            }
        }

        private void PlayParticles(bool newPlay)
        {
            if (newPlay)
            {
                for (int i = 0; i < particlesCount; i++)
                {
                    particles[i].Play();
                }
            }
            else
            {
                for (int i = 0; i < particlesCount; i++)
                {
                    particles[i].Stop();
                }
            }
        }

        private IEnumerator TurnOffParticles()
        {
            float t = 0;
            while (t < 1)
            {
                LerpParticlesSpeed(t);
                yield return null;
                // At 2 per second, the fade takes about half a second before the systems stop.
                t += Time.deltaTime * 2;
            }
            
            PlayParticles(false);
        }

        private void LerpParticlesSpeed(float t)
        {
            for (int i = 0; i < particlesCount; i++)
            {
                particles[i].startSpeed = Mathf.Lerp(defaultParticlesStartSpeed,0,t);

                // The module and MinMaxCurve are value copies, so the edited curve has to be
                // assigned back for the change to reach the system.
                var forceOverLifetimeModule = particles[i].forceOverLifetime;
                var minMaxCurve = forceOverLifetimeModule.z;
                minMaxCurve.constantMax = Mathf.Lerp(defaultForceOverLifetime,0,t);
                forceOverLifetimeModule.z = minMaxCurve;
            }
        }

        private void ResetParticlesSpeed()
        {
            for (int i = 0; i < particlesCount; i++)
            {
                particles[i].startSpeed = defaultParticlesStartSpeed;

                var forceOverLifetimeModule = particles[i].forceOverLifetime;
                var minMaxCurve = forceOverLifetimeModule.z;
                minMaxCurve.constantMax = defaultForceOverLifetime;
                forceOverLifetimeModule.z = minMaxCurve;
            }
        }

        private void Update()
        {
            // Only position is copied, so the dust follows the tower without inheriting its
            // rotation.
            transform.position = playerRootTransform.position;
        }
    }
}
