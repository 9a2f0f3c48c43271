/*
 * Connects the game to the Google Play Games social platform: activation, sign-in and sign-out,
 * leaderboard and achievement screens, score reports, achievement unlocks, store links and the
 * purchase buttons. Start chooses which buttons show by platform and signs in automatically unless
 * the stored auto-login preference is 0. A successful sign-in initialises in-app purchases and
 * caches the achievement list that UnlockAchievement searches. The auto-login preference becomes 1
 * on a manual login and 0 on sign-out, or when the app pauses or quits while signed out.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Assets.Scripts.UI;

namespace Assets.Scripts.Tools
{
    public class SocialWrapper : Singleton<SocialWrapper>
    {
        private const string logoutFromGPServiceText = "EXIT GOOGLE PLAY";
        private const string loginToGPServiceText = "LOGIN GOOGLE PLAY";
        /// <summary>
        /// PlayerPrefs key for auto-login; reads default to 1, so a first launch signs in
        /// automatically.
        /// </summary>
        private const string AutoLoginGPGSKey = "AutoLoginGPGS";

        [SerializeField]
        private GameObject restorePurchasesButton;

        [SerializeField]
        private GameObject loginToGPServices;

        [SerializeField]
        private GameObject loginToGameCenterPopup;

        [SerializeField]
        private TMP_Text loginGPServicesLabel;

        [SerializeField]
        private CommonButton loginGPSButton;

        [SerializeField]
        private GameObject purchaseNoAdsButton;

        private ILeaderboard leaderboard;
        private IAchievement[] achievements;

        public static string googleStoreLink = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
        public static string appleStoreLink = "http://itunes.apple.com/app/idYOUR_APP_ID";
        void Start()
        {
            var isAndroid = Application.platform == RuntimePlatform.Android;
            // Restore purchases shows only off Android; the Play Games login button only on
            // Android.
            restorePurchasesButton.gameObject.SetActive(!isAndroid);

            loginToGPServices.gameObject.SetActive(isAndroid);
            // The login label is refreshed each time the settings button is enabled.
            loginGPSButton.OnEnabled += OnSettingsMenuEnabled;

            // Activate makes PlayGamesPlatform the active Social platform, which the cast below
            // relies on.
            GooglePlayGames.PlayGamesPlatform.Activate();
            GooglePlayGames.PlayGamesPlatform.RegisterSignOutCallback(OnGoogleServicesSignOut);
            ((GooglePlayGames.PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI("YOUR_LEADERBOARD_ID");

            if (PlayerPrefs.GetInt(AutoLoginGPGSKey, 1) == 1)
            {
                Authenticate();
            }

            // A stored value of 1 under this key hides the no-ads purchase button.
            var purchasedNoAdsBefore = PlayerPrefs.GetInt("publishing_service/are_ads_disabled", 0) == 1;
            purchaseNoAdsButton.SetActive(!purchasedNoAdsBefore);
        }

        private void OnSettingsMenuEnabled()
        {
            loginGPServicesLabel.text = Social.localUser.authenticated ? logoutFromGPServiceText : loginToGPServiceText;
        }

        /// <summary>
        /// Signing out from outside this class also turns off auto-login.
        /// </summary>
        private void OnGoogleServicesSignOut()
        {
            loginGPServicesLabel.text = loginToGPServiceText;
            PlayerPrefs.SetInt(AutoLoginGPGSKey, 0);
            PlayerPrefs.Save();
        }

        public void Authenticate()
        {
            Social.localUser.Authenticate(OnProcessAuthentication);
        }

        /// <summary>
        /// Toggles: signs in and re-enables auto-login when signed out; otherwise signs out and
        /// disables it.
        /// </summary>
        public void OnLoginToGPSClick()
        {
            if (!Social.localUser.authenticated)
            {
                PlayerPrefs.SetInt(AutoLoginGPGSKey, 1);
                PlayerPrefs.Save();
                Social.localUser.Authenticate(OnProcessAuthentication);
            }
            else
            {
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
                PlayerPrefs.SetInt(AutoLoginGPGSKey, 0);
                PlayerPrefs.Save();
                loginGPServicesLabel.text = loginToGPServiceText;
            }
        }

        public void OnRestoreIAPClick()
        {
            // The restore result is ignored.
            IAPManager.Instance.RestoreIAP(restored => { });
        }

        public void OnRemoveAdsClick()
        {
            IAPManager.Instance.PurchaseNoAds();
        }

        public void HidePurchaseAdsButton(bool hide)
        {
            purchaseNoAdsButton.SetActive(!hide);
            restorePurchasesButton.SetActive(!hide);
        }

        private void OnProcessAuthentication(bool success)
        {
            // A failed sign-in only resets the label; success also starts purchases and loads
            // achievements.
            loginGPServicesLabel.text = success ? logoutFromGPServiceText : loginToGPServiceText;

            if (!success)
            {
                return;
            }

            IAPManager.Instance.InitIapPurchases();

            LoadAchievements();
        }

        private void LoadLeaderboard()
        {
            leaderboard = Social.CreateLeaderboard();
            leaderboard.id = "YOUR_LEADERBOARD_ID";
            leaderboard.timeScope = TimeScope.AllTime;
            // The loaded scores are not used by the callback.
            leaderboard.LoadScores((loaded) =>
            {

            });
        }

        private void LoadAchievements()
        {
            Social.LoadAchievements((loadedAchievements) =>
            {
                achievements = loadedAchievements;
            });
        }

        public void ReportScore(long score)
        {
            // Scores are dropped while signed out.
            if (!Social.localUser.authenticated)
            {
                return;
            }

            Social.ReportScore(score, "YOUR_LEADERBOARD_ID", success =>
            {
                Debug.LogFormat("Report score {0} result: {1}", score, success);
            });
        }

        public void ShowLeaderBoard()
        {
            // When signed out, the leaderboard opens only if the sign-in succeeds; off Android the
            // login popup shows at once, without waiting for the callback.
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate((bool succeed) =>
                {
                    if (succeed)
                    {
                        Debug.Log("Logged in, showing UI...");
                        Social.ShowLeaderboardUI();
                    }
                });

                if (Application.platform != RuntimePlatform.Android)
                {
                    loginToGameCenterPopup.SetActive(true);
                }
            }
            else
            {
                Social.ShowLeaderboardUI();
            }
        }

        public void OnFavoritesClick()
        {
            Application.OpenURL(GetAppStoreLink());
        }

        public static string GetAppStoreLink()
        {
            // Android gets googleStoreLink; every other platform gets appleStoreLink.
            return Application.platform == RuntimePlatform.Android ? googleStoreLink : appleStoreLink;
        }

        public void ShowAchievements()
        {
            if (!Social.localUser.authenticated)
            {
                Social.localUser.Authenticate((bool succeed) =>
                {
                    if (succeed)
                    {
                        Debug.Log("Logged in, showing UI...");
                        Social.ShowAchievementsUI();
                    }
                });

                if (Application.platform != RuntimePlatform.Android)
                {
                    loginToGameCenterPopup.SetActive(true);
                }
            }
            else
            {
                Social.ShowAchievementsUI();
            }
        }

        public IAchievement[] GetAchievements()
        {
            return achievements;
        }

        public void UnlockAchievement(string achievementId)
        {
            // The PlayerPrefs flag under the achievement id is set before reporting, so later
            // calls return early whatever the report's outcome.
            if (PlayerPrefs.GetInt(achievementId, 0) == 1)
            {
                return;
            }

            PlayerPrefs.SetInt(achievementId, 1);

            var achievement = FindAchievement(achievementId);
            // With no cached list, or an id missing from it, progress of 100 is reported through
            // PlayGamesPlatform directly.
            if (achievement == null)
            {
                GooglePlayGames.PlayGamesPlatform.Instance.ReportProgress(achievementId, 100, null);
                return;
            }

            achievement.percentCompleted = 100;
            achievement.ReportProgress((success) =>
            {
                Debug.LogFormat("achievement {0} report status: {1}", achievementId, success);
            });
        }

        /// <summary>
        /// Linear search of the cached list; logs an error only when the list is loaded but lacks
        /// the id.
        /// </summary>
        private IAchievement FindAchievement(string achievementId)
        {
            if (achievements == null)
            {
                return null;
            }

            foreach (var achievement in achievements)
            {
                if (achievement.id == achievementId)
                {
                    return achievement;
                }
            }

            Debug.LogError("Failed to find achievement with id: " + achievementId);
            return null;
        }

        private void OnApplicationQuit()
        {
            // Quitting while signed out turns off auto-login for the next Start.
            if (Social.localUser.authenticated)
            {
                return;
            }

            PlayerPrefs.SetInt(AutoLoginGPGSKey, 0);
            PlayerPrefs.Save();
        }

        private void OnApplicationPause(bool pause)
        {
            // Same rule as on quit, applied whenever the app pauses or resumes while signed out.
            if (Social.localUser.authenticated)
            {
                return;
            }

            PlayerPrefs.SetInt(AutoLoginGPGSKey, 0);
            PlayerPrefs.Save();
        }
    }
}
