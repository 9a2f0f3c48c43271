using UnityEngine;

namespace Assets.Scripts.Player
{
    /// <summary>
    /// The ghost cube's particles: one set when the ghost is picked up, another when it runs out.
    /// </summary>
    public class GhostParticlesEffect : MonoBehaviour
    {
        [SerializeField] private ParticleSystem[] pickUpParticles;
        [SerializeField] private ParticleSystem[] lostParticles;

        public void PlayPickUpEffect()
        {
            Play(pickUpParticles);
        }

        public void PlayLostEffect()
        {
            Play(lostParticles);
        }

        private static void Play(ParticleSystem[] particles)
        {
            for (var i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }
        }
    }
}
