// Stand-in for the publishing SDK's PsdkEventSystem: the events the SDK raises back to the game.
using System;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    /// <summary>Events the SDK raises; only the rewarded video's close is used.</summary>
    public class PsdkEventSystem : MonoBehaviour
    {
        /// <summary>A rewarded video closed; true when it was watched to the end.</summary>
        public event Action<bool> onRewardedAdDidClosedWithResultEvent;

        /// <summary>Raises onRewardedAdDidClosedWithResultEvent (called by PsdkWrapper).</summary>
        internal void RaiseRewardedAdClosed(bool watched)
        {
            var handler = onRewardedAdDidClosedWithResultEvent;
            if (handler != null)
            {
                handler(watched);
            }
        }
    }
}
