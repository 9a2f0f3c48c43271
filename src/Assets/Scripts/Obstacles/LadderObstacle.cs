/*
 * Lets the player climb a hill: on contact it marks the linked hill as triggered and tells the
 * player tower a ladder was entered. It registers for position checks on enable and takes its hill
 * and theme tint from SetHillObstacleController, which has to run before any contact.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;

using UnityEngine;

namespace Assets.Scripts.Obstacles
{
    public class LadderObstacle : MonoBehaviour, ITriggeredByPlayer
    {
        [SerializeField] private MeshRenderer meshRenderer;
        
        private HillObstacleController hillObstacleController;

        private void OnEnable()
        {
            PlayerMapLinker.playerPositionListeners.Add(this);
        }

        public void SetHillObstacleController(HillObstacleController hillObstacleController, StageDataWithMesh stageData)
        {
            this.hillObstacleController = hillObstacleController;
            meshRenderer.SetPropertyBlock(stageData.textureProperty);
        }

        public void OnPlayerEnter()
        {
            // If the hill wall was already hit, the ladder does nothing.
            if (hillObstacleController.AlreadyTriggered())
                return;

            hillObstacleController.DisableWalls(true);
            Singleton<PlayerTowerController>.Instance.OnLadderEnter();
        }

        public Transform GetTransform()
        {
            return transform;
        }
    }
}
