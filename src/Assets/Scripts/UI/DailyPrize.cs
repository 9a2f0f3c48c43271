/*
 * Runs the daily prize screen. It decides at load time whether a prize is due, plays the
 * box-opening effect and pays the prize out coin by coin. OnAllDataLoaded reads the last opening
 * time and sends the GUI to the prize screen or the start menu. A click plays the OpenBox
 * animation, whose event calls OnBoxOpened to start CoinsEffect. That coroutine moves every
 * CoinWrapper each frame until all have arrived. Each arrival credits its share of the prize. Once
 * all coins arrive, it asks about notifications or goes home. ResetPrizeWindow then puts
 * everything back on the next transition fade.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class DailyPrize : MonoBehaviour
    {
        /// <summary>
        /// PlayerPrefs key holding 1 once the player has agreed to gift notifications;
        /// GiftNotification writes it.
        /// </summary>
        public const string NotifyAboutDailyPrize = "NotifyAboutDailyPrize";
        /// <summary>
        /// PlayerPrefs key holding 1 after the first prize is opened, which switches later prizes
        /// from firstPrizeCoinsAmount to prizeCoinsAmount.
        /// </summary>
        public const string FirstPrizeReceived = "FirstPrizeReceived";

        [SerializeField]
        private Animator prizeBoxAnimator;
        [SerializeField]
        private ParticleSystem[] onOpenBoxParticles;

        [SerializeField]
        private Transform coinsBlowCenter;
        [SerializeField]
        private Transform[] coinsModels;
        private CoinWrapper[] coins;
        private int coinsCount;

        [SerializeField]
        private Material coinsMaterial;

        [SerializeField]
        private Transform coinsCounterIcon;
        [SerializeField]
        private AnimationCurve coinsCounterScaleEffectCurve;
        [SerializeField]
        private TMP_Text coinsCounterText;

        [SerializeField]
        private TMP_Text totalCoinsGained;

        [SerializeField]
        private UntilNewPrizeTimer untilNewPrizeTimer;

        private float defaultFontSize;
        private float scaledFontSize;

        private bool notifyAboutPrize;

        /// <summary>
        /// Static so CoinWrapper can reset it to 0 on each arrival, which restarts the counter's
        /// font pulse.
        /// </summary>
        protected static float coinsCounterTextScaleEffectElapsed;

        private GuiController guiController;
        private PlayerData playerData;
        private int prizeRestorePeriodInHours;
        private int prizeCoinsAmount;
        private int prizePerCoin;

        /// <summary>
        /// Static and only read from PlayerPrefs when the key exists, so without the key it keeps
        /// its current value.
        /// </summary>
        public static bool firstPrizeReceived;

        private Vector3[] initCoinsPositions;

        /// <summary>
        /// Shared count of coins that reached the counter; CoinsEffect loops until it equals
        /// coinsCount, and ResetPrizeWindow sets it back to 0.
        /// </summary>
        protected static int coinsPassedToTarget = 0;

        private readonly int giftSound = SoundManager.ClipNameToId("Gift");

        private void Awake()
        {
            // Alpha 0 makes every coin using this material invisible until something raises it.
            coinsMaterial.color = new Color(1, 1, 1, 0);
            totalCoinsGained.gameObject.SetActive(false);

            coinsCount = coinsModels.Length;
            coins = new CoinWrapper[coinsCount];
            initCoinsPositions = new Vector3[coinsCount];

            for (int i = 0; i < coinsCount; i++)
            {
                initCoinsPositions[i] = coinsModels[i].localPosition;

                // Each coin gets its own random speed from 1 to 2, so its flight phases take
                // between 0.5 and 1 second each.
                coins[i] = new CoinWrapper(
                    coinsModels[i],
                    UnityEngine.Random.Range(1f, 2f),
                    coinsCounterIcon.localPosition,
                    coinsBlowCenter.localPosition,
                    this);
            }

            defaultFontSize = coinsCounterText.fontSize;
            // The counter text pulses up to 5 points above its normal size while coins arrive.
            scaledFontSize = defaultFontSize + 5f;

            if (PlayerPrefs.HasKey(NotifyAboutDailyPrize))
            {
                notifyAboutPrize = PlayerPrefs.GetInt(NotifyAboutDailyPrize) == 1;
            }
            else
            {
                notifyAboutPrize = false;
            }

            if (PlayerPrefs.HasKey(FirstPrizeReceived))
            {
                firstPrizeReceived = PlayerPrefs.GetInt(FirstPrizeReceived) == 1;
            }

            if (!firstPrizeReceived)
            {
                // The countdown to the next prize stays hidden until the first prize has been
                // opened.
                untilNewPrizeTimer.gameObject.SetActive(false);
            }

            guiController = Singleton<GuiController>.Instance;

            EventsManager.OnAllDataLoaded += OnAllDataLoaded;
        }

        private void OnDestroy()
        {
            EventsManager.OnAllDataLoaded -= OnAllDataLoaded;
        }

        private void OnAllDataLoaded(PlayerData playerData, GameSettingsData gameSettingsData)
        {
            this.playerData = playerData;
            prizeRestorePeriodInHours = gameSettingsData.prizeRestorePeriodInHours;

            // The first prize uses its own amount, and later prizes use the regular one.
            prizeCoinsAmount = firstPrizeReceived ? gameSettingsData.prizeCoinsAmount : gameSettingsData.firstPrizeCoinsAmount;
            // Integer division leaves a remainder, e.g. 100 over 8 coins pays 12 each, and the last
            // coin also pays the 4 left over.
            prizePerCoin = prizeCoinsAmount / coinsCount;

            var lastPrizeDate = DateTime.MinValue;
            var createDateFromString = false;

            // The date is saved with the "G" format and read back with TryParse, both in the
            // current culture. An empty or unreadable value counts as no prize ever opened.
            if(!DateTime.TryParse(playerData.LastPrizeOpenedDate, out lastPrizeDate))
            {
                createDateFromString = true;
                // With no saved date, the next gift is set one full period from now and saved, so
                // the first check sends the player to the start menu.
                lastPrizeDate = DateTime.Now.AddHours(prizeRestorePeriodInHours);
                playerData.LastPrizeOpenedDate = lastPrizeDate.ToString("G");
            }

            // A parsed date is the time of the last opening, so the period is added; a newly made
            // date already includes it. For example, 24 hours after an opening at 09:00 gives
            // 09:00 the next day.
            var nextGiftDate = createDateFromString ? lastPrizeDate : lastPrizeDate.AddHours(prizeRestorePeriodInHours);

            if (nextGiftDate < DateTime.Now)
            {
                // Once the next gift time has passed, the prize screen opens first; otherwise the
                // start menu does.
                guiController.FadeoutToState(GuiState.DailyPrize);
            }
            else
            {
                guiController.FadeoutToState(GuiState.StartMenu);
            }

            untilNewPrizeTimer.SetTimer(nextGiftDate);
        }

        public void ShowPrize()
        {
            guiController.ChangeState(GuiState.DailyPrize);
        }

        private void ResetPrizeWindow()
        {
            // Unsubscribes itself, so the reset runs once, on the first fade after a payout.
            EventsManager.OnTransitionFaded -= ResetPrizeWindow;

            // Puts each coin model back at the position stored in Awake and clears its flight
            // state, so the next opening replays the full effect.
            for (int i = initCoinsPositions.Length - 1; i >= 0; i--)
            {
                coinsModels[i].localPosition = initCoinsPositions[i];
                coins[i].ResetCoin(initCoinsPositions[i]);
            }

            coinsPassedToTarget = 0;
            coinsCounterTextScaleEffectElapsed = 0f;

            prizeBoxAnimator.Play("BoxClosed", 0, 0f);
        }

        //called from inspector
        public void OnOpenPrizeClick()
        {
            var currentTime = DateTime.Now;
            playerData.LastPrizeOpenedDate = currentTime.ToString("G");
            // Shared static read by GiftNotification for its countdown and for the notification's
            // fire time.
            GiftNotification.nextGiftTime = currentTime.AddHours(prizeRestorePeriodInHours);    

            if (!firstPrizeReceived)
            {
                PlayerPrefs.SetInt(FirstPrizeReceived, 1);
                PlayerPrefs.Save();
                firstPrizeReceived = true;
                untilNewPrizeTimer.gameObject.SetActive(true);
            }

            untilNewPrizeTimer.SetTimer(GiftNotification.nextGiftTime);
            // The OpenBox animation is expected to fire an event that calls OnBoxOpened, which
            // starts the coin effect.
            prizeBoxAnimator.Play("OpenBox", 0, 0f);

            for (int i = 0; i < onOpenBoxParticles.Length; i++)
            {
                onOpenBoxParticles[i].Play();
            }
        }

        //called from animation event
        public void OnBoxOpened()
        {
            SoundManager.Play(giftSound);

            for (int i = 0; i < coinsCount; i++)
            {
                coins[i].transform.gameObject.SetActive(true);
            }

            StartCoroutine(CoinsEffect());
        }

        //called from CoinWrapper
        protected void OnCoinFinishFlyToTarget()
        {
            // CoinWrapper increments coinsPassedToTarget before this call, so the count equals
            // coinsCount only for the last coin, which also adds the remainder. For example, 50
            // over 6 coins pays 8 five times, then 8 + 2 = 10, for a total of 50.
            playerData.coinsCollected += prizePerCoin + (coinsPassedToTarget == coinsCount ? prizeCoinsAmount % coinsCount : 0);
            EventsManager.RefreshCoinsCounter();
        }

        private IEnumerator CoinsEffect()
        {
            totalCoinsGained.text = string.Format("+{0}", prizeCoinsAmount.ToString());
            totalCoinsGained.gameObject.SetActive(true);
            // Starting at 1 keeps the pulse off until the first arrival resets this to 0.
            coinsCounterTextScaleEffectElapsed = 1f;

            // Ends only when every coin has arrived; each frame moves all of the coins by the same
            // deltaTime.
            while (coinsPassedToTarget < coinsCount)
            {
                var deltaTime = Time.deltaTime;
                for (int i = 0; i < coinsCount; i++)
                {
                    coins[i].MoveToTarget(deltaTime);
                }

                // The pulse runs at four curve units per second, so a curve one unit long lasts a
                // quarter second after each arrival.
                coinsCounterTextScaleEffectElapsed += deltaTime * 4f;
                coinsCounterText.fontSize = Mathf.Lerp(defaultFontSize, scaledFontSize, coinsCounterScaleEffectCurve.Evaluate(coinsCounterTextScaleEffectElapsed));

                yield return null;
            }

            coinsCounterText.fontSize = defaultFontSize;

            // Subscribed before the state change, so the window is reset behind the next
            // transition fade.
            EventsManager.OnTransitionFaded += ResetPrizeWindow;

            // Players who have not agreed to notifications are asked each time they collect a
            // prize.
            if (!notifyAboutPrize)
            {
                guiController.ChangeState(GuiState.AskAboutNotification);
            }
            else
            {
                guiController.OnHomeClick();
            }
        }

        private IEnumerator FadeInCoins()
        {
            var color = Color.white;
            float t = 0f;
            while (t < 1)
            {
                color.a = Mathf.Lerp(0f, 1f, t);
                coinsMaterial.color = color;

                yield return null;
                t += Time.deltaTime * 4;
            }

            color.a = 1f;
            coinsMaterial.color = color;
        }

        /// <summary>
        /// Moves one coin model in two phases. It first flies outward from the blow center. Then it
        /// travels to the coin counter, hides itself, and reports its arrival to the owning
        /// DailyPrize.
        /// </summary>
        private class CoinWrapper
        {
            public Transform transform;
            private Vector3 startPosition;
            private Vector3 coinsCounterPosition;

            private Vector3 flyFromCenterDirection;
            private Vector3 rotateCoinsAround;

            private float moveSpeed;
            private float moveTimeElapsed;
            private DailyPrize dailyPrize;

            private bool blowComplete;
            private bool targetMoveComplete;

            public CoinWrapper(Transform image, float moveSpeed, Vector3 coinsCounter, Vector3 blowCenter, DailyPrize dailyPrize)
            {
                this.dailyPrize = dailyPrize;

                this.coinsCounterPosition = coinsCounter;

                this.moveSpeed = moveSpeed;
                this.transform = image;
                this.startPosition = transform.localPosition;

                transform.gameObject.SetActive(false);

                // A unit vector from the blow center to the coin's start, scaled by 1.5 to 2.5.
                // The blow phase uses it as the end point of its Slerp.
                flyFromCenterDirection = (this.startPosition - blowCenter).normalized * UnityEngine.Random.Range(1.5f, 2.5f);
                rotateCoinsAround = UnityEngine.Random.onUnitSphere;
            }

            public void ResetStartPosition()
            {
                // Makes the current position the start of the next phase and restarts the phase
                // timer.
                startPosition = transform.localPosition;
                moveTimeElapsed = 0;
            }

            public void ResetCoin(Vector3 position)
            {
                startPosition = position;
                moveTimeElapsed = 0;
                blowComplete = false;
                targetMoveComplete = false;
            }

            public void MoveFromBlowCenter(float deltaTime)
            {
                moveTimeElapsed += deltaTime * moveSpeed;
                // Slerp clamps its parameter to 0–1, so the coin stops at the end point while the
                // timer runs on.
                transform.localPosition = Vector3.Slerp(startPosition, flyFromCenterDirection, moveTimeElapsed);
                // The added rotation is elapsed × 20 degrees per frame, so the coin spins faster
                // through each phase.
                transform.Rotate(rotateCoinsAround, moveTimeElapsed * 20);
                if (moveTimeElapsed > 0.99f)
                {
                    // Ends the blow phase and starts the flight to the counter from wherever the
                    // coin is now.
                    blowComplete = true;
                    ResetStartPosition();
                }
            }

            public void MoveToTarget(float deltaTime)
            {
                if (!blowComplete)
                {
                    MoveFromBlowCenter(deltaTime);
                    return;
                }

                // Coins that have arrived are skipped until ResetCoin clears the flag.
                if (targetMoveComplete)
                {
                    return;
                }

                moveTimeElapsed += deltaTime * moveSpeed;
                transform.localPosition = Vector3.Lerp(startPosition, coinsCounterPosition, moveTimeElapsed);
                transform.Rotate(rotateCoinsAround, moveTimeElapsed * 20);
                if (moveTimeElapsed >= 1f)
                {
                    transform.gameObject.SetActive(false);
                    // The counter must be incremented before OnCoinFinishFlyToTarget runs, because
                    // that method checks it to pay the remainder on the last coin.
                    coinsPassedToTarget++;
                    coinsCounterTextScaleEffectElapsed = 0;
                    dailyPrize.OnCoinFinishFlyToTarget();
                    targetMoveComplete = true;
                }
            }
        }
    }
}
