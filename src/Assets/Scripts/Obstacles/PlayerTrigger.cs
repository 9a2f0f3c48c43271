/*
 * Fires its callback once per enable when the player touches it, and registers itself as a wall
 * listener each time it is enabled.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class PlayerTrigger : MonoBehaviour, ITriggeredByPlayer
    {
        private bool triggered;
        private Action onPlayerTriggered;

        private void OnEnable()
        {
            triggered = false;
            PlayerMapLinker.wallPlayerPositionListeners.Add(this);
        }

        public void SetOnPlayerTriggered(Action onPlayerTriggered)
        {
            // HillObstacleController sets this for every trigger under it in its Awake.
            this.onPlayerTriggered = onPlayerTriggered;
        }

        public void OnPlayerEnter()
        {
            if (triggered)
                return;

            triggered = true;
            onPlayerTriggered();
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
