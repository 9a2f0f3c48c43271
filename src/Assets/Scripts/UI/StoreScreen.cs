/*
 * Runs the coin store screen. Once all data loads, it fills in the coin amounts from game data,
 * and it shows store prices as they are supplied. It starts in-app purchases for three coin packs
 * and credits coins when one succeeds, and it also offers coins for a rewarded video. Every credit
 * goes through AddCoins, which updates the loaded player data, refreshes the counter and saves.
 * The video button is enabled only when an ad is ready, polling until one is, and a reward counts
 * only while the GUI is in the store state.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class StoreScreen : Singleton<StoreScreen>
    {
        /// <summary>
        /// Product ids that are matched against purchase results and price updates.
        /// </summary>
        public const string PRODUCT_SMALL_COINS = "com.norsano.cubestack.heap.coins";
        public const string PRODUCT_MEDIUM_COINS = "com.norsano.cubestack.bag.coins";
        public const string PRODUCT_BIG_COINS = "com.norsano.cubestack.chest.coins";

        [SerializeField] TMP_Text smallPackCoinsGainValue;
        [SerializeField] TMP_Text smallPackCostValue;
        [SerializeField] TMP_Text mediumPackCoinsGainValue;
        [SerializeField] TMP_Text mediumPackCostGainValue;
        [SerializeField] TMP_Text bigPackCoinsGainValue;
        [SerializeField] TMP_Text bigPackCostGainValue;

        [SerializeField] TMP_Text coinsGainForVideoValue;
        [SerializeField] CommonButton rvForCoinsButton;

        IAPManager iapManager;
        private PlayerData playerData;

        private PsdkWrapper psdkWrapper;

        private int coinsForVideo;

        void Awake ()
        {
            psdkWrapper = PsdkSingleton<PsdkWrapper>.Instance;
            
            iapManager = Singleton<IAPManager>.Instance;
            iapManager.onPurchase += OnPurchase;
            EventsManager.OnAllDataLoaded += OnAllDataLoaded;
            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardVideoClosed;
            rvForCoinsButton.OnEnabled += CheckRvForCoins;
        }

        void OnDestroy ()
        {
            EventsManager.OnAllDataLoaded -= OnAllDataLoaded;
        }

        private void OnAllDataLoaded (PlayerData playerData, GameSettingsData gameSettingsData)
        {
            this.playerData = playerData;
            smallPackCoinsGainValue.text = GameDataManager.smallPackOfCoinsGain.ToString ();
            mediumPackCoinsGainValue.text = GameDataManager.mediumPackOfCoinsGain.ToString ();
            bigPackCoinsGainValue.text = GameDataManager.bigPackOfCoinsGain.ToString ();

            coinsForVideo = GameDataManager.coinsForVideo;
            coinsGainForVideoValue.text = coinsForVideo.ToString ();
        }

        public void SetRealCostOfCoins (string productId, string cost)
        {
            // A null or empty price leaves the current label as it is, and unknown ids are
            // ignored.
            if (string.IsNullOrEmpty (cost)) {
                return;
            }

            switch (productId) {
                case PRODUCT_SMALL_COINS:
                    smallPackCostValue.text = cost;
                    break;
                case PRODUCT_MEDIUM_COINS:
                    mediumPackCostGainValue.text = cost;
                    break;
                case PRODUCT_BIG_COINS:
                    bigPackCostGainValue.text = cost;
                    break;
            }
        }

        private void OnPurchase (bool succeed, string productId)
        {
            // A failed purchase or an unknown product id grants nothing.
            if (succeed) {
                if (productId.Equals (PRODUCT_SMALL_COINS)) {
                    AddCoins (GameDataManager.smallPackOfCoinsGain);
                } else if (productId.Equals (PRODUCT_MEDIUM_COINS)) {
                    AddCoins (GameDataManager.mediumPackOfCoinsGain);
                } else if (productId.Equals (PRODUCT_BIG_COINS)) {
                    AddCoins (GameDataManager.bigPackOfCoinsGain);
                }	
            }
        }

        public void OnSmallPackClick ()
        {
            iapManager.Purchase (PRODUCT_SMALL_COINS);
        }
    
        public void OnMediumPackClick ()
        {
            iapManager.Purchase (PRODUCT_MEDIUM_COINS);
        }
    
        public void OnBigPackClick ()
        {
            iapManager.Purchase (PRODUCT_BIG_COINS);
        }

        public void AddCoins (int amount)
        {
            // Needs OnAllDataLoaded to have run first, because playerData is set there.
            playerData.coinsCollected += amount;
            EventsManager.RefreshCoinsCounter ();
            GameDataManager.SavePlayerData ();
        }

        public void OnWatchRVForCoinsClick ()
        {
            // Logs the request together with the game time value divided by 60.
            PsdkSingleton<PsdkWrapper>.Instance.LogEvent ("RV", new Dictionary<string, object> {
                {"game_time", PsdkWrapper.GetTimeForLogEvents () / 60},
                {"type",      "COINS"}
            });
            psdkWrapper.ShowRewardAd ();
        }
		
        void CheckRvForCoins ()
        {
            StartCoroutine (WaitForRvReady ());
        }

        IEnumerator WaitForRvReady ()
        {
            // The button reflects readiness at once; if no ad is ready, this polls every 0.5
            // seconds and enables the button once one is.
            bool rvReady = PsdkSingleton<PsdkWrapper>.Instance.IsRvReady ();
            rvForCoinsButton.EnableButton (rvReady);

            if (rvReady) {
                yield break;
            }

            while (!rvReady) {
                yield return new WaitForSeconds (0.5f);

                rvReady = PsdkSingleton<PsdkWrapper>.Instance.IsRvReady ();
            }
            rvForCoinsButton.EnableButton (rvReady);
        }

        void OnRewardVideoClosed (bool rewarded)
        {
            // A reward from an ad closed outside the store screen is ignored here.
            if (Singleton<GuiController>.Instance.GetCurrentState () != GuiState.Store) {
                return;
            }

            if (!rewarded) {
                return;
            }

            PsdkSingleton<PsdkWrapper>.Instance.LogEvent ("RV_complete", new Dictionary<string, object> {
                {"game_time", PsdkWrapper.GetTimeForLogEvents () / 60},
                {"type",      "COINS"}
            });
            // Grants the amount read from GameDataManager when data loaded.
            AddCoins (coinsForVideo);
        }
    }
}
