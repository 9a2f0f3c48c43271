/*
 * Springs a trap once, either when a forward-move event finds its world z below 10 or on direct
 * contact. It plays a button sound and spawns a projectile 20 units further along z and 1 unit
 * higher, in the parent's local space. It stays subscribed after firing, and the triggered guard
 * turns later calls into no-ops until OnEnable resets it.
 */
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class TrapObstacle : MonoBehaviour, ITriggeredByPlayer
    {
        private const float PlayerNearDistance = 10;
        [SerializeField] private GameObject projectilePrefab;
        
        private bool triggered;
        private int trapButtonSound = SoundManager.ClipNameToId("Trap_Button");

        private void OnEnable()
        {
            triggered = false;
            EventsManager.OnPlayerMovedForward+=OnPlayerMovedForward;
        }

        private void OnDisable()
        {
            EventsManager.OnPlayerMovedForward-=OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerZ)
        {
            // Reuses OnPlayerEnter, so proximity and contact share the same single-fire guard.
            if (transform.position.z < PlayerNearDistance)
            {
                OnPlayerEnter();
            }
        }

        public void OnPlayerEnter()
        {
            if(triggered)
                return;

            triggered = true;
            
            SoundManager.Play(trapButtonSound);

            var spawnPosition = transform.localPosition;
            // For example, a trap at local (0, 0, 5) spawns its projectile at (0, 1, 25) under the
            // same parent.
            spawnPosition.z += 20;
            spawnPosition.y += 1;
            
            // Spawning under the trap's parent keeps the projectile in the same moving space as
            // the trap.
            projectilePrefab.Spawn(transform.parent, spawnPosition);
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
