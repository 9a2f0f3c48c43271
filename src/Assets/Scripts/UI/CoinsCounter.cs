/*
 * Shows the player's coin total and counts the coins picked up since the last restart. Events
 * drive all of the updates. Loaded data supplies the PlayerData object and the chest value. Each
 * coin-collected event adds to both the saved total and a static session count. A refresh event
 * redraws the label after other code changes the total. The inspector-driven green cross toggle
 * also shifts the counter's left padding so the layout makes room for it.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    public class CoinsCounter : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text coinsLabel;
        [SerializeField]
        private Image greenCross;
        [SerializeField]
        private HorizontalLayoutGroup coinsCounterGroup;

        private RectTransform coinsCounterRectTransform;
        private int leftPaddingWithCross;
        private int leftPaddingWithoutCross;

        private PlayerData playerData;

        private int coinsPerChest;
        /// <summary>
        /// Static, so the count is shared by all counters, survives this object, and can be read
        /// through GetCollectedAtSessionCoins; only OnRestart clears it.
        /// </summary>
        private static int sessionCoinsCollected;

        private void Awake()
        {
            leftPaddingWithCross = coinsCounterGroup.padding.left;
            // Removing the cross narrows the left padding by 50, e.g. 120 becomes 70, and showing
            // it restores the value read here.
            leftPaddingWithoutCross = leftPaddingWithCross - 50;

            coinsCounterRectTransform = coinsCounterGroup.GetComponent<RectTransform>();

            EventsManager.OnAllDataLoaded += OnAllDataLoaded;
            EventsManager.OnCoinCollected += OnCoinCollected;
            EventsManager.OnRefreshCoinsCounter += RefreshCounter;

            EventsManager.OnRestart += OnRestart;
        }

        private void OnDestroy()
        {
            EventsManager.OnAllDataLoaded -= OnAllDataLoaded;
            EventsManager.OnCoinCollected -= OnCoinCollected;
            EventsManager.OnRefreshCoinsCounter -= RefreshCounter;

            EventsManager.OnRestart -= OnRestart;
        }

        private void OnRestart()
        {
            sessionCoinsCollected = 0;
        }

        private void OnAllDataLoaded(PlayerData playerData, GameSettingsData gameSettingsData)
        {
            // Keeps a reference to the loaded object, so coins added here go straight into the
            // player's saved data.
            this.playerData = playerData;
            RefreshCounter();

            coinsPerChest = gameSettingsData.chestCoinsValue;
        }

        private void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
            RefreshCounter();
        }

        private void OnCoinCollected(CoinType coinType)
        {
            // A chest adds the configured chestCoinsValue, and any other coin type adds 1.
            var addCoinsCount = coinType == CoinType.Chest ? coinsPerChest : 1;
            playerData.coinsCollected += addCoinsCount;
            sessionCoinsCollected += addCoinsCount;
            RefreshCounter();
        }

        private void RefreshCounter()
        {
            coinsLabel.SetText(playerData.coinsCollected.ToString());
        }

        public static int GetCollectedAtSessionCoins()
        {
            return sessionCoinsCollected;
        }

        //called from inspector
        public void SetGreenCrossVisible(bool visible)
        {
            // The impression is logged on every request to show the cross outside the Settings
            // screen, even when it is already visible, because the early return below comes after
            // it.
            if (visible && Singleton<GuiController>.Instance.GetCurrentState() != GuiState.Settings)
            {
                PsdkSingleton<PsdkWrapper>.Instance.LogEvent("iap_shop_impression", new Dictionary<string, object>
                {
                    {"game_time",  PsdkWrapper.GetTimeForLogEvents()/60}
                }); 
            }

            // Skips the padding change and the layout rebuild when nothing would change.
            if (greenCross.gameObject.activeSelf == visible)
            {
                return;
            }

            greenCross.gameObject.SetActive(visible);
            coinsCounterGroup.padding.left = visible ? leftPaddingWithCross : leftPaddingWithoutCross;
            // Changing the padding values alone does not reposition the children, so the group is
            // marked for a rebuild with the new padding.
            LayoutRebuilder.MarkLayoutForRebuild(coinsCounterRectTransform);
        }
    }
}
