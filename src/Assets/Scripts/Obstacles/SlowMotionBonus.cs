/*
 * Runs a pooled pickup that grants slow motion. Its first child spins around local -y, and the
 * first contact plays the effect, raises the slow-motion event, hides the mesh and recycles after
 * one second. Unlike the shovel, it clears its triggered flag in OnDisable, so being disabled by
 * the recycle is what arms it for reuse.
 */
using System.Collections;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class SlowMotionBonus : MonoBehaviour, ITriggeredByPlayer
    {
        [SerializeField] private MeshRenderer meshRenderer;
        [SerializeField] private PickableItemEffect pickableItemEffectPrefab;
        
        private PickableItemEffect pickableItemEffect;
        private bool triggered;
        private Transform meshTransform;
        /// <summary>
        /// Rotate is called without a Space argument, so this axis is applied in the child's local
        /// space.
        /// </summary>
        private Vector3 rotateAround = new Vector3(0, -1, 0);
        private readonly WaitForSeconds delay = new WaitForSeconds(1);

        private void Awake()
        {
            pickableItemEffect = Instantiate(pickableItemEffectPrefab);
            pickableItemEffect.transform.SetParent(transform);
            // The effect sits 0.4 units above the bonus origin.
            pickableItemEffect.transform.localPosition = new Vector3(0,.4f,0);
            // The spun transform is the first child, which is not necessarily the one holding
            // meshRenderer.
            meshTransform = transform.GetChild(0);
        }

        private void OnEnable()
        {
            meshRenderer.enabled = true;
        }

        private void OnDisable()
        {
            // Resetting on disable rather than on enable still leaves a reused instance armed by
            // the time it is shown again.
            triggered = false;
        }

        public void OnPlayerEnter()
        {
            if(triggered)
                return;
            
            triggered = true;
            pickableItemEffect.PlayPickUpEffect();
            EventsManager.SlowMotionBonusCollected();
            meshRenderer.enabled = false;
            // Hiding the renderer before the delay makes the pickup disappear at once while the
            // effect keeps playing.
            StartCoroutine(RecycleAfterDelay());
        }

        private void Update()
        {
            meshTransform.Rotate(rotateAround, Time.deltaTime * 200);
        }

        private IEnumerator RecycleAfterDelay()
        {
            yield return delay;
            gameObject.Recycle();
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
