using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    /// <summary>
    /// Lends copies of one particle system prefab to objects that need particles for a while.
    /// Copies are made as needed and reused once stopped.
    /// </summary>
    public class EmitHelper : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particlesPrefab;

        private readonly List<ParticlesWrapper> wrappers = new List<ParticlesWrapper>();

        private void Awake()
        {
            EmissionLocator.Provide(this);
        }

        /// <summary>Hands out a free wrapper, making a new copy when all are in use.</summary>
        public ParticlesWrapper GetParticles()
        {
            foreach (var wrapper in wrappers)
            {
                if (wrapper.IsFree)
                {
                    wrapper.IsFree = false;
                    return wrapper;
                }
            }

            var particles = Instantiate(particlesPrefab);
            particles.transform.SetParent(transform, false);
            var newWrapper = new ParticlesWrapper(particles, transform);
            wrappers.Add(newWrapper);
            return newWrapper;
        }

        /// <summary>
        /// One lent particle system. It is free again once stopped.
        /// </summary>
        public class ParticlesWrapper
        {
            private readonly ParticleSystem particles;
            private readonly Transform home;

            public bool IsFree { get; set; }

            public ParticlesWrapper(ParticleSystem particles, Transform home)
            {
                this.particles = particles;
                this.home = home;
            }

            public void SetColor(Color color)
            {
                particles.startColor = color;
            }

            /// <summary>Plays at the target, following it.</summary>
            public void Play(Transform target)
            {
                var particlesTransform = particles.transform;
                particlesTransform.SetParent(target, false);
                particlesTransform.localPosition = Vector3.zero;
                particles.Play();
            }

            /// <summary>Stops and returns to the helper, free for the next GetParticles.</summary>
            public void Stop()
            {
                particles.Stop();
                particles.transform.SetParent(home, false);
                IsFree = true;
            }
        }
    }
}
