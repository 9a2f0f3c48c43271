/*
 * Reports a cube or ghost pickup once, passing its parent transform to the matching event.
 */
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class CubeObstacle : MonoBehaviour, ITriggeredByPlayer
    {
        [SerializeField] private bool ghost;
        
        /// <summary>
        /// Set on first contact to block repeats; OnEnable clears it only for non-ghost cubes, so a
        /// ghost stays collected across reuse unless SetDetectorActive(true) clears it.
        /// </summary>
        private bool triggered;

        public void OnPlayerEnter()
        {
            if (triggered)
                return;
            
            triggered = true;
            if (ghost)
            {
                EventsManager.GhostCollected(transform.parent);
            }
            else
            {
                EventsManager.CubeCollected(transform.parent);
            }
        }

        private void OnEnable()
        {
            if(ghost)
                return;
            
            triggered = false;
        }

        public void SetDetectorActive(bool active)
        {
            // An active detector means triggered is false, so the next contact counts.
            triggered = !active;
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
