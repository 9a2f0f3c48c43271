/*
 * Runs a pooled pickup that spins its mesh around world -y at 200 degrees per second. The first
 * contact plays the pickup effect, hides the mesh, raises the shovel-collected event and recycles
 * the object one second later, leaving time for the effect. OnEnable arms it again and shows the
 * mesh, so a reused instance can be picked up once more.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class ShovelBonus : MonoBehaviour, ITriggeredByPlayer
    {
        private readonly Vector3 rotateAround = new Vector3(0,-1,0);
        /// <summary>
        /// A single WaitForSeconds instance is reused by every recycle delay.
        /// </summary>
        private readonly WaitForSeconds delay = new WaitForSeconds(1);
        
        [SerializeField] private PickableItemEffect pickableItemEffectPrefab;
        [SerializeField] private MeshRenderer meshRenderer;
        
        private PickableItemEffect pickableItemEffect;
        private bool triggered;
        private Transform meshTransform;

        private void Awake()
        {
            // The effect is created once and parented under the bonus. It then moves and pools
            // together with the bonus instead of being instantiated on every pickup.
            pickableItemEffect = Instantiate(pickableItemEffectPrefab);
            pickableItemEffect.transform.SetParent(transform);
            pickableItemEffect.transform.localPosition = Vector3.zero;
            meshTransform = meshRenderer.transform;
        }

        private void OnEnable()
        {
            triggered = false;
            meshRenderer.enabled = true;
        }

        public void OnPlayerEnter()
        {
            // The guard keeps the event from firing again while the object waits out its
            // one-second recycle delay.
            if(triggered)
                return;
            
            triggered = true;
            pickableItemEffect.PlayPickUpEffect();
            meshRenderer.enabled = false;
            EventsManager.ShovelCollected();
            StartCoroutine(RecycleAfterDelay());
        }

        private IEnumerator RecycleAfterDelay()
        {
            yield return delay;
            gameObject.Recycle();
        }

        private void Update()
        {
            meshTransform.Rotate(rotateAround, Time.deltaTime * 200, Space.World);
        }

        /// <summary>
        /// Returns the root transform, not the spinning mesh.
        /// </summary>
        public Transform GetTransform()
        {
            return transform;
        }
    }
}
