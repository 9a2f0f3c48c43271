/*
 * Shows the distance left to beat the player's record, appearing once the run passes 70% of the
 * record and hiding once the record is beaten. OnPlayerDataLoaded must run before any distance
 * report or threshold recalculation, because those read playerData. The restart event clears the
 * tutorial flag, hides the counter and resets the threshold. While the tutorial flag is set, Show
 * changes nothing.
 */
using UnityEngine;
using TMPro;

using Assets.Scripts.Core;
using Assets.Scripts.Tools;

namespace Assets.Scripts.UI
{
    public class UntilNewRecordCounter : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        
        [SerializeField]
        private RectTransform arrowRoot;

        [SerializeField]
        private TMP_Text untilNextRecordLabel;

        private PlayerData playerData;

        /// <summary>
        /// The run distance that must be exceeded before the counter appears: 70% of the record,
        /// plus the tutorial distance when one is given.
        /// </summary>
        private float distanceToPassForTurnOnCounter;

        private bool visible;

        private bool tutorialInProgress;

        private void Awake()
        {
            EventsManager.OnRestart += OnRestart;
            Show(false);
        }

        private void OnDestroy()
        {
            // Unsubscribes from the static event so it no longer calls a destroyed object.
            EventsManager.OnRestart -= OnRestart;
        }

        private void OnRestart()
        {
            // The flag is cleared before Show(false), so the hide is not skipped.
            tutorialInProgress = false;
            Show(false);
            RecalcDistanceToTurnOnCounter();
        }

        public void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
            RecalcDistanceToTurnOnCounter();
        }

        private void RecalcDistanceToTurnOnCounter()
        {
            // For example, a record of 1000 gives 1000 - 300 = 700.
            distanceToPassForTurnOnCounter = playerData.distanceRecord - (playerData.distanceRecord * 0.3f);
        }

        public void RecalcDistanceToTurnOnCounter(float tutorialPassedDistance)
        {
            // For example, a tutorial distance of 200 and a record of 1000 give 200 + 1000 - 300 =
            // 900.
            distanceToPassForTurnOnCounter = tutorialPassedDistance + playerData.distanceRecord - (playerData.distanceRecord * 0.3f);
        }

        public void TutorialInProgress(bool tutorial)
        {
            // The counter is hidden before the flag is set; if the flag was already true, the hide
            // is skipped.
            Show(false);
            tutorialInProgress = tutorial;
        }

        public void OnDistancePassed(float distancePassed)
        {
            // Past the record, the counter is hidden and the label is no longer updated.
            if (playerData.distanceRecord < distancePassed)
            {
                if (visible)
                {
                    Show(false);
                }

                return;
            }

            if (visible)
            {
                float distanceToPass = playerData.distanceRecord - distancePassed;
                // Rounds to a whole number, so 123.6 shows as "124".
                untilNextRecordLabel.text = string.Format("{0}", distanceToPass.ToString("#0"));
            }
            else if (distancePassed > distanceToPassForTurnOnCounter && GameController.move)
            {
                Show(true);
            }
        }

        private void Show(bool show)
        {
            // While the tutorial flag is set, both showing and hiding are ignored.
            if (tutorialInProgress)
            {
                return;
            }

            arrowRoot.gameObject.SetActive(show);
            visible = show;
            canvasGroup.alpha = show ? 1f : 0f;
        }
    }
}
