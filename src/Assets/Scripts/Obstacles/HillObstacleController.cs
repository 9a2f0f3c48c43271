/*
 * Turns contact with any PlayerTrigger under a hill into a single hill hit for the player tower,
 * until re-enabled or cleared through DisableWalls.
 */
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class HillObstacleController : MonoBehaviour
    {
        private bool triggered;

        private void Awake()
        {
            var triggers = GetComponentsInChildren<PlayerTrigger>();
            for (var index = 0; index < triggers.Length; index++)
            {
                var playerTrigger = triggers[index];
                playerTrigger.SetOnPlayerTriggered(OnPlayerEnter);
            }
        }

        private void OnPlayerEnter()
        {
            if (triggered)
                return;

            triggered = true;

            // The reported point combines the parent's local position with this object's local
            // height.
            var position = transform.parent.localPosition;
            position.y += transform.localPosition.y;

            Singleton<PlayerTowerController>.Instance.OnHillHit(position);
        }

        public bool AlreadyTriggered()
        {
            return triggered;
        }

        public void DisableWalls(bool disable)
        {
            // LadderObstacle passes true here, so a wall touch after climbing is ignored.
            triggered = disable;
        }

        private void OnEnable()
        {
            triggered = false;
        }
    }
}
