/*
 * Asks the player whether to be notified about the next gift, showing the time left until
 * GiftNotification.nextGiftTime while the screen is enabled. Agreeing saves the
 * DailyPrize.NotifyAboutDailyPrize preference and schedules a daily repeating local notification
 * for that time. Both answers stop the timer and return home.
 */
using System;
using System.Collections;
using Assets.Scripts.Tools;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class GiftNotification : MonoBehaviour
    { 
        private const string NotificationTitle = "Piggy Pile";
        private const string NotificationText = "New gift!";

        [SerializeField]
        private TMP_Text timeLeftText;

        /// <summary>
        /// Static and set by DailyPrize when a prize is opened, so the countdown reads that time
        /// without holding a reference to DailyPrize.
        /// </summary>
        [HideInInspector]
        public static DateTime nextGiftTime;

        private GuiController guiController;
        private bool countdown;

        private readonly WaitForSeconds secondDelay = new WaitForSeconds(1);

        private void Awake()
        {
            guiController = Singleton<GuiController>.Instance;
        }

        private void OnEnable()
        {
            countdown = true;
            StartCoroutine(Timer());
        }

        /// <summary>
        /// Updates once a second; after countdown is set to false, the loop ends at its next check.
        /// Each OnEnable starts a new loop.
        /// </summary>
        private IEnumerator Timer()
        {
            while(countdown)
            {
                var timeLeft = nextGiftTime - DateTime.Now;
                // Fields are not zero-padded and days are dropped, so 1 hour, 5 minutes and 3
                // seconds shows as "1:5:3".
                timeLeftText.text = string.Format("{0}:{1}:{2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
                yield return secondDelay;
            }
        }

        //called from inspector
        public void OnNoClick()
        {
            ReturnToMainMenu();
        }

        //called from inspector
        public void OnYesClick()
        {

            PlayerPrefs.SetInt(DailyPrize.NotifyAboutDailyPrize, 1);
            Shedule(nextGiftTime, NotificationText);
            ReturnToMainMenu();
        }

        private void ReturnToMainMenu()
        {
            countdown = false;
            guiController.OnHomeClick();
        }

        private void Shedule(DateTime fireDate, string text)
        {
            // Cancels notification 0 first, so a new schedule replaces the old one instead of
            // adding a second.
            ClearShedule();

            TimeSpan timeLeft = fireDate - DateTime.Now;

            // Uses id 0, fires after the remaining whole seconds (fractions cut off), then repeats
            // every 86,400 seconds.
            LocalNotification.SendRepeatingNotification(0, (long)timeLeft.TotalSeconds,
                (long)TimeSpan.FromDays(1).TotalSeconds, NotificationTitle, text, Color.grey, false, false, true);
        }

        public void ClearShedule()
        {
            LocalNotification.CancelNotification(0);
        }
    }
}
