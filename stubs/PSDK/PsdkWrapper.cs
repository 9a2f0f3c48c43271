// Stand-in for the publishing SDK's PsdkWrapper: analytics events and ads, printed instead of shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    /// <summary>
    /// Analytics and ads. Events and ads print one line each; a rewarded video is always ready and,
    /// once shown, closes on the next frame through PsdkEventSystem.
    /// </summary>
    public class PsdkWrapper : MonoBehaviour
    {
        /// <summary>
        /// For tests: false makes the next rewarded video close early (not watched). It goes back
        /// to true once that video has closed.
        /// </summary>
        public static bool NextRewardWatched = true;

        private bool rewardedShowing;
        private bool rewardedWatched;
        private float rewardedShownAt;

        /// <summary>Seconds since the start, as analytics events report the game time.</summary>
        public static float GetTimeForLogEvents()
        {
            return Time.realtimeSinceStartup;
        }

        /// <summary>Prints `[analytics] name k=v k=v ...`.</summary>
        public void LogEvent(string eventName, IDictionary<string, object> eventParams)
        {
            var line = new StringBuilder("[analytics] ").Append(eventName);
            if (eventParams != null)
            {
                foreach (var pair in eventParams)
                {
                    line.Append(' ').Append(pair.Key).Append('=')
                        .Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }

            Debug.Log(line.ToString());
        }

        /// <summary>The interstitial between scenes.</summary>
        public void ShowSceneTransition()
        {
            Debug.Log("[ads] scene transition interstitial");
        }

        /// <summary>The session start interstitial.</summary>
        public void ShowSessionStart(bool coldStart = true)
        {
            Debug.Log("[ads] session start interstitial" + (coldStart ? string.Empty : " (resumed)"));
        }

        /// <summary>Shows the ad of a location, e.g. "moreApps".</summary>
        public void Show(string location)
        {
            Debug.Log("[ads] show " + location);
        }

        /// <summary>A rewarded video is always ready.</summary>
        public bool IsRvReady()
        {
            return true;
        }

        /// <summary>Shows the rewarded video; it closes on the next frame.</summary>
        public void ShowRewardAd()
        {
            rewardedWatched = NextRewardWatched;
            NextRewardWatched = true;
            rewardedShowing = true;
            rewardedShownAt = Time.realtimeSinceStartup;
            Debug.Log("[ads] rewarded video shown");
        }

        private void Update()
        {
            // Frames advance realtimeSinceStartup, so a video shown during this frame waits for the next.
            if (!rewardedShowing || Time.realtimeSinceStartup <= rewardedShownAt)
            {
                return;
            }

            rewardedShowing = false;
            Debug.Log(rewardedWatched ? "[ads] rewarded video closed: watched to the end" : "[ads] rewarded video closed early");
            PsdkSingleton<PsdkEventSystem>.Instance.RaiseRewardedAdClosed(rewardedWatched);
        }
    }
}
