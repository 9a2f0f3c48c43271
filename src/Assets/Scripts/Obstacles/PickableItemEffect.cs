using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    /// <summary>
    /// The burst shown when an item is picked up: every particle system on this object and its
    /// children.
    /// </summary>
    public class PickableItemEffect : MonoBehaviour
    {
        private ParticleSystem[] particles;

        private void Awake()
        {
            particles = GetComponentsInChildren<ParticleSystem>();
        }

        public void PlayPickUpEffect()
        {
            for (var i = 0; i < particles.Length; i++)
            {
                particles[i].Play();
            }
        }
    }
}
