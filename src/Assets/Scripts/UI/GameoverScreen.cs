/*
 * Runs the game-over screen, which offers one revive per run, paid in coins or by a rewarded
 * video, and otherwise ends the run after a countdown. OnEnable arranges the two revive buttons by
 * what is available and starts GameoverCountdown. Each revive path first stops that coroutine. A
 * revive goes through StartRevive and completes in Revive on the next transition fade. Revive sets
 * the static reviveUsed, and only a restart clears it. The rewarded ad reports its result through
 * OnRewardVideoClosed. That handler either revives or restarts the countdown.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class GameoverScreen : MonoBehaviour
    {
        /// <summary>
        /// The minimum distance a run must reach before a revive is offered.
        /// </summary>
        private const float passToRevive = 20f;

        [SerializeField]
        private GameObject reviveForGoldButton;
        private RectTransform reviveForGoldRectTransform;
        private Vector2 reviveForGoldDefaultPos;
        private Vector2 reviveForGoldCentralPos;

        [SerializeField]
        private TMP_Text reviveForGoldValueLabel;

        private RectTransform reviveForRvRectTransform;
        private Vector2 reviveForRvDefaultPos;
        private Vector2 reviveForRvCentralPos;

        [SerializeField]
        private GameObject reviveForCommercial;

        [SerializeField]
        private TMP_Text reviveStartCountdown;
        [SerializeField]
        private float gameOverCountdown;
        private float gameOverCountdownFactor;

        private GuiController guiController;
        private GameController gameController;
        private LevelMover levelMover;
        private PlayerData playerData;

        private int reviveForGoldCost;

        private Coroutine gameoverCountdown;

        private readonly WaitForSeconds delayBetweenCount = new WaitForSeconds(0.4f);

        public static bool reviveUsed;

        private readonly int gameEnded = SoundManager.ClipNameToId("Gameover");

        private PsdkWrapper psdkWrapper;

        private void Awake()
        {
            // GameoverCountdown adds deltaTime times this factor each frame, so it reaches 1 after
            // gameOverCountdown seconds.
            gameOverCountdownFactor = 1f / gameOverCountdown;
            reviveForRvRectTransform = reviveForCommercial.GetComponent<RectTransform>();
            reviveForRvDefaultPos = reviveForRvRectTransform.anchoredPosition;
            reviveForRvCentralPos = reviveForRvDefaultPos;
            // The central positions keep each button's height but move it to x = 0. A button moves
            // there when the other button is hidden.
            reviveForRvCentralPos.x = 0;

            reviveForGoldRectTransform = reviveForGoldButton.GetComponent<RectTransform>();
            reviveForGoldDefaultPos = reviveForGoldRectTransform.anchoredPosition;
            reviveForGoldCentralPos = reviveForGoldDefaultPos;
            reviveForGoldCentralPos.x = 0;

            guiController = Singleton<GuiController>.Instance;
            gameController = Singleton<GameController>.Instance;
            levelMover = Singleton<LevelMover>.Instance;
            psdkWrapper = PsdkSingleton<PsdkWrapper>.Instance;

            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent += OnRewardVideoClosed;

            EventsManager.OnRestart += OnRestart;
        }

        private void OnRewardVideoClosed(bool rewarded)
        {
            // The ad result is acted on only while the game-over screen is the current state.
            if(Singleton<GuiController>.Instance.GetCurrentState() != GuiState.Gameover)
            {
                return;
            }

            if (rewarded)
            {
                StartRevive();
                PsdkSingleton<PsdkWrapper>.Instance.LogEvent("RV_complete", new Dictionary<string, object>
                {
                    {"game_time",  PsdkWrapper.GetTimeForLogEvents()/60},
                    {"type" , "REVIVE" }
                });
            }
            else
            {
                // A skipped or failed ad restarts the full countdown, including the game-over
                // sound.
                gameoverCountdown = StartCoroutine(GameoverCountdown());
            }
        }

        private void OnDestroy()
        {
            PsdkSingleton<PsdkEventSystem>.Instance.onRewardedAdDidClosedWithResultEvent -= OnRewardVideoClosed;
            EventsManager.OnRestart -= OnRestart;
        }

        private void OnRestart()
        {
            reviveUsed = false;
        }

        private void OnEnable()
        {
            // Coin availability comes from GameDataManager here, while the gold click checks
            // playerData.coinsCollected.
            var hasEnoghForRevive = GameDataManager.GetCollectedCoinsCount() >= reviveForGoldCost;
            SetRvButtonByCenter(!hasEnoghForRevive);
            reviveForGoldButton.SetActive(hasEnoghForRevive);

            var hasRv = PsdkSingleton<PsdkWrapper>.Instance.IsRvReady();
            reviveForCommercial.SetActive(hasRv);
            // Either button moves to the center when the other is hidden, so a lone button is not
            // left off to one side.
            SetGoldReviveButtonByCenter(!hasRv);

            // This impression is logged each time the screen is shown, whether or not a video is
            // ready.
            PsdkSingleton<PsdkWrapper>.Instance.LogEvent("RV_impression", new Dictionary<string, object>
            {
                {"game_time",  PsdkWrapper.GetTimeForLogEvents()/60},
                {"type" , "REVIVE" }
            });

            reviveStartCountdown.text = string.Empty;
            gameoverCountdown = StartCoroutine(GameoverCountdown());
        }

        private void SetRvButtonByCenter(bool byCenter)
        {
            reviveForRvRectTransform.anchoredPosition = byCenter ? reviveForRvCentralPos : reviveForRvDefaultPos;
        }

        private void SetGoldReviveButtonByCenter(bool byCenter)
        {
            reviveForGoldRectTransform.anchoredPosition = byCenter ? reviveForGoldCentralPos : reviveForGoldDefaultPos;
        }

        private bool CanReviveForCoins()
        {
            return playerData.coinsCollected >= reviveForGoldCost;
        }

        //called from inspector
        public void OnHomeClick()
        {
            if (gameoverCountdown != null)
            {
                StopCoroutine(gameoverCountdown);
            }
            gameController.OnGameOverCountdownEnded();
        }

        /// <summary>
        /// A revive is offered only when all of these hold: none used this run, at least 20
        /// distance passed, coins or a video available, and at least 60% of the distance record
        /// reached. For example, a record of 100 needs 60 or more; with a record of 25 the 20
        /// minimum still applies, so 20 passes the first distance check and 15 is also enough for
        /// the record check.
        /// </summary>
        public bool CanRevive(float distancePassed)
        {
            if (reviveUsed)
            {
                return false;
            }

            if (distancePassed < passToRevive)
            {
                return false;
            }

            if (!CanReviveForCoins() && !PsdkSingleton<PsdkWrapper>.Instance.IsRvReady())
            {
                return false;
            }

            return distancePassed >= playerData.distanceRecord * 0.6f;
        }

        public void OnGameSettingsLoaded(GameSettingsData gameSettingsData)
        {
            reviveForGoldCost = gameSettingsData.reviveForGoldCost;
            reviveForGoldValueLabel.text = reviveForGoldCost.ToString();
        }

        public void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
        }

        //called from inspector
        public void OnReviveForGoldClick()
        {
            // The click still fires when the player cannot pay; it only plays an error sound and
            // leaves the countdown running.
            if (playerData.coinsCollected < reviveForGoldCost)
            {
                SoundManager.Play("Error");
                return;
            }

            playerData.coinsCollected -= reviveForGoldCost;
            EventsManager.RefreshCoinsCounter();
            StopCoroutine(gameoverCountdown);

            StartRevive();
        }

        //called from inspector
        public void OnReviveForCommercialClick()
        {
            PsdkSingleton<PsdkWrapper>.Instance.LogEvent("RV", new Dictionary<string, object>
            {
                {"game_time",  PsdkWrapper.GetTimeForLogEvents()/60},
                {"type" , "REVIVE" }
            });

            // The countdown is stopped before the ad is shown, so it cannot end the run during the
            // video; OnRewardVideoClosed restarts it if no reward is given.
            StopCoroutine(gameoverCountdown);

            if (psdkWrapper.IsRvReady())
            {
                psdkWrapper.ShowRewardAd();
            }
            else
            {
                gameoverCountdown = StartCoroutine(GameoverCountdown());
            }
        }

        private void StartRevive()
        {
            // Subscribed before the state change, so Revive runs on the next transition fade after
            // the switch to gameplay.
            EventsManager.OnTransitionFaded += Revive;
            guiController.ChangeState(GuiState.Gameplay);
        }

        private void Revive()
        {
            // Unsubscribes itself, so one revive request triggers the revive once.
            EventsManager.OnTransitionFaded -= Revive;

            reviveUsed = true;

            gameController.Revive();
        }

        /// <summary>
        /// Shows 1, 2, 3 and "Go!" 0.4 seconds apart, then uses the same fade-and-revive hookup as
        /// StartRevive.
        /// </summary>
        private IEnumerator CountdownBeforeRevive()
        {
            reviveStartCountdown.text = "1";
            yield return delayBetweenCount;

            reviveStartCountdown.text = "2";
            yield return delayBetweenCount;

            reviveStartCountdown.text = "3";
            yield return delayBetweenCount;

            reviveStartCountdown.text = "Go!";
            yield return delayBetweenCount;

            reviveStartCountdown.text = string.Empty;

            EventsManager.OnTransitionFaded += Revive;
            guiController.ChangeState(GuiState.Gameplay);
        }

        private IEnumerator GameoverCountdown()
        {
            SoundManager.Play(gameEnded);

            float timeLeft = gameOverCountdown;
            float t = 0;
            while (t < 1)
            {
                // The "#0" format rounds to whole seconds, so 4.6 seconds left shows as "5".
                reviveStartCountdown.text = timeLeft.ToString("#0");
                timeLeft -= Time.deltaTime;
                yield return null;
                t += Time.deltaTime * gameOverCountdownFactor;
            }

            // Reached only if no revive or home click stopped the coroutine first.
            gameController.OnGameOverCountdownEnded();
        }

        private void ResetBackgroundAfterGameover()
        {
            EventsManager.OnTransitionFaded -= ResetBackgroundAfterGameover;
            gameController.OnReturnToMainMenu();
        }
    }
}
