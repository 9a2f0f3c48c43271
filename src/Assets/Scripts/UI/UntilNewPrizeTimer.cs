/*
 * Shows a countdown to the time set by SetTimer and switches the GUI to the daily prize state once
 * that time has passed. Update adds up frame time and recomputes only after at least one second
 * has built up.
 */
using System;

using UnityEngine;

using TMPro;

using Assets.Scripts.Tools;

namespace Assets.Scripts.UI
{
    public class UntilNewPrizeTimer : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text timeToPrizeLeft;

        private DateTime dontOpenUntil;

        private float timeElapsed;

        public void SetTimer(DateTime nextPrizeTime)
        {
            dontOpenUntil = nextPrizeTime;
        }

        private void Update()
        {
            // Adds up frame time so the label and the due check run about once per second instead
            // of every frame.
            timeElapsed += Time.deltaTime;
            if (timeElapsed < 1f)
            {
                return;
            }

            timeElapsed = 0f;
            TimeSpan timeLeft = dontOpenUntil - DateTime.Now;
            if (timeLeft.Ticks < 0)
            {
                // When the time is past due, shows zeros instead of negative components.
                timeToPrizeLeft.text = "00:00:00";
            }
            else
            {
                // Uses the Hours, Minutes and Seconds components; for example, 1h 5m 9s shows as
                // "01:05:09".
                timeToPrizeLeft.text = string.Format("{0:00}:{1:00}:{2:00}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
            }

            if (timeLeft < TimeSpan.Zero)
            {
                Singleton<GuiController>.Instance.ChangeState(GuiState.DailyPrize);
            }
        }
    }
}
