/*
 * Moves the level toward the player and tracks the distance run. Update runs only while
 * GameController.move is set. Each frame it shifts this transform and the transitions root back
 * along z, eases the world height down one level at a time when drops are queued by
 * LowerLevelHeight, and ramps the forward speed up on a timer. It also reports the passed distance
 * to the labels, the record counter and the achievements monitor. Distance is the travelled world
 * z times DistanceModifier, minus any distance run during the tutorial. The previous-record marker
 * is placed at the stored record converted back to world units. It is hidden for records under 5.
 */
using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class LevelMover : Singleton<LevelMover>
    {
        /// <summary>
        /// Converts world units into score units. For example, 100 world units give a distance of
        /// 20.
        /// </summary>
        public const float DistanceModifier = 0.2f;

        /// <summary>
        /// Scales how fast the height-change timer advances. 50 is used while more than one drop is
        /// pending.
        /// </summary>
        [NonSerialized] public static float changeHeightSpeed = 0.1f;

        [NonSerialized] public static float forwardSpeed;

        [SerializeField] private Transform transitionsRoot;
        [SerializeField] private Transform previousRecordMark;
        [SerializeField] private TMP_Text distancePassedLabel;
        private GameObject distancePassedRoot;

        [SerializeField] private TMP_Text lastRunScore;
        [SerializeField] private GameObject gameName;
        [SerializeField] private TMP_Text bestScoreMainMenu;
        [SerializeField] private TMP_Text[] bestDistanceScoreScreenshot;
        [SerializeField] private UntilNewRecordCounter untilNewRecordCounter;

        [HideInInspector] public AnimationCurve onLevelDownCurve;

        [HideInInspector] public int worldLevelHeight;
        /// <summary>
        /// Number of queued one-level drops, kept as a negative count. Update raises it back toward
        /// 0 as each drop starts.
        /// </summary>
        private int additionalWorldHeight;

        [HideInInspector] public float changeWorldLevelHeightElapsed;

        //increasing game speed
        private float increaseSpeedRate;
        private float increaseSpeedEverySeconds;
        private float defaultForwardSpeed;
        /// <summary>
        /// Starting at -1 delays the first speed increase by one extra second.
        /// </summary>
        private float speedIncreaseTimeElapsed = -1;

        private Transform transform;
        private CameraFollow cameraFollow;
        private GameSettingsData gameSettingsData;
        private PlayerMapLinker playerMapLinker;
        private SocialWrapper socialWrapper;
        private AchievementsMonitor achievementsMonitor;

        private Vector3 position;

        private float tutorialDistancePassed;

        private PlayerData playerData;

        private bool tutorialStarted;
	
        void Awake()
        {
            transform = base.transform;
            position = transform.position;
            distancePassedRoot = distancePassedLabel.transform.parent.gameObject;
            cameraFollow = Singleton<CameraFollow>.Instance;
            playerMapLinker = Singleton<PlayerMapLinker>.Instance;
            socialWrapper = Singleton<SocialWrapper>.Instance;
            achievementsMonitor = Singleton<AchievementsMonitor>.Instance;
		
            Keyframe[] keys = cameraFollow.onLevelDownCurve.keys;
            // Copies the camera's curve without its last key. For example, a curve with four keys
            // keeps the first three.
            int keyCount = keys.Length - 1;
            Keyframe[] newKeys = new Keyframe[keyCount];
            for (int i = 0; i < keyCount; i++)
            {
                newKeys[i] = keys[i];

            }
            onLevelDownCurve = new AnimationCurve {keys = newKeys};

            EventsManager.OnRestart += OnRestart;
            EventsManager.OnStartGame += OnStartGame;
            EventsManager.OnGameSettingsLoaded += GameSettingsLoaded;
            EventsManager.OnPlayerDataLoaded += OnPlayerDataLoaded;
            EventsManager.OnChunkGenerated += OnChunkGenerated;
            EventsManager.OnTutorialCompleted += OnTutorialCompleted;
            EventsManager.OnTutorialStarted += OnTutorialStarted;
        }

        private void OnDisable()
        {
            EventsManager.OnRestart -= OnRestart;
            EventsManager.OnStartGame -= OnStartGame;
            EventsManager.OnGameSettingsLoaded -= GameSettingsLoaded;
            EventsManager.OnPlayerDataLoaded -= OnPlayerDataLoaded;
            EventsManager.OnChunkGenerated -= OnChunkGenerated;
            EventsManager.OnTutorialCompleted -= OnTutorialCompleted;
            EventsManager.OnTutorialStarted -= OnTutorialStarted;
        }

        private void OnStartGame()
        {
            ResetValuesToDefaults();
        }
	
        private void OnRestart()
        {
            StopAllCoroutines();
            tutorialStarted = false;
            ResetValuesToDefaults();

            // The marker is placed again after the reset, at the stored record.
            SpawnPreviousRecord();
        }
	
        private void ResetValuesToDefaults()
        {
            changeWorldLevelHeightElapsed = 0;
            additionalWorldHeight = 0;
            tutorialDistancePassed = 0;
            worldLevelHeight = 0;
            changeHeightSpeed = 0.1f;
            speedIncreaseTimeElapsed = -1;
            // Uses the start speed from the last settings load.
            forwardSpeed = defaultForwardSpeed;
            transform.position = Vector3.zero;
            transitionsRoot.position = Vector3.zero;
            position = transform.position;
        }

        private void OnTutorialStarted()
        {
            tutorialStarted = true;
            previousRecordMark.gameObject.SetActive(false);
            distancePassedRoot.SetActive(false);
		
            untilNewRecordCounter.TutorialInProgress(true);
        }

        private void OnTutorialCompleted()
        {
            tutorialStarted = false;
            // Taken at this point, the distance is the tutorial run. GetPassedDistance subtracts
            // it from then on, so the score counts from here.
            tutorialDistancePassed = GetPassedDistance();
            distancePassedRoot.SetActive(true);
            untilNewRecordCounter.RecalcDistanceToTurnOnCounter(tutorialDistancePassed);
            untilNewRecordCounter.TutorialInProgress(false);
		
            //don't show other records if it's close to previous run
            if (playerData.distanceRecord < 5)
                return;

            // Both distances are in score units; their sum is turned into world units.
            previousRecordMark.localPosition = new Vector3(0, 0, (tutorialDistancePassed + playerData.distanceRecord) / DistanceModifier);
            previousRecordMark.gameObject.SetActive(true);
        }

        /// <summary>
        /// Used when use can skip tutorial while a run
        /// </summary>
        public void TutorialCanceled()
        {
            tutorialStarted = false;
            distancePassedRoot.SetActive(true);
            untilNewRecordCounter.TutorialInProgress(false);
		
            SpawnPreviousRecord();
        }

        public void GameSettingsLoaded(GameSettingsData loadedGameSettingsData)
        {
            gameSettingsData = loadedGameSettingsData;
            forwardSpeed = gameSettingsData.startSpeed;
            defaultForwardSpeed = forwardSpeed;
            increaseSpeedRate = gameSettingsData.increaseSpeedRate;
            increaseSpeedEverySeconds = gameSettingsData.increaseSpeedEverySeconds;
        }

        private void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
            untilNewRecordCounter.OnPlayerDataLoaded(playerData);

            if (playerData.distanceRecord > 0)
            {
                // The "#" format prints the record without decimals.
                bestScoreMainMenu.text = string.Format("Best {0}", playerData.distanceRecord.ToString("#"));
                foreach (var scoreLabel in bestDistanceScoreScreenshot)
                {
                    scoreLabel.text = playerData.distanceRecord.ToString("#");
                }
            }

            // Placing the marker needs playerData, so it is only done once that data has loaded.
            SpawnPreviousRecord();
        }

        void Update()
        {
            if (!GameController.move)
                return;

            float deltaTime = Time.deltaTime;

            //making game faster
            IncreaseSpeed(deltaTime);

            // The timer advances by deltaTime × (1 + forwardSpeed × changeHeightSpeed). For
            // example, 0.02 s at speed 5 with rate 0.1 adds 0.03.
            changeWorldLevelHeightElapsed += deltaTime  + deltaTime * forwardSpeed * changeHeightSpeed;           

            position.z -= forwardSpeed * deltaTime;
            // The curve value weights the current y against the target level. As the curve moves
            // toward 0, y settles on worldLevelHeight.
            position.y = Mathf.Lerp(worldLevelHeight, position.y, onLevelDownCurve.Evaluate(changeWorldLevelHeightElapsed));

            // A queued drop starts only after the previous easing has run past 1. Each drop lowers
            // the target by one level and restarts the timer.
            if (changeWorldLevelHeightElapsed > 1 && additionalWorldHeight < 0)
            {
                //if it can't fall fast enough we need to increase changeHeightSpeed
                if (additionalWorldHeight < -1)
                {
                    changeHeightSpeed = 50;
                }
                else
                {
                    changeHeightSpeed = 0.1f;
                }

                worldLevelHeight--;
                additionalWorldHeight++;
                changeWorldLevelHeightElapsed = 0;
            }

            // The level's z offset is passed with its sign flipped, as a positive distance moved.
            playerMapLinker.OnPlayerZChanged(position.z * -1);

            float distancePassed = GetPassedDistance();

            achievementsMonitor.NewDistanceRecord(distancePassed);
            distancePassedLabel.text = string.Format("<mspace=2.75em>{0}", distancePassed.ToString("#"));
            untilNewRecordCounter.OnDistancePassed(distancePassed);

            // The transitions root is kept at the same position as the level, so transitions move
            // with the chunks.
            transform.position = position;
            transitionsRoot.position = position;
        }

        public bool CheckDistanceRecord()
        {
            bool newDistanceRecord = false;
            float distanceRunned = GetPassedDistance();

            if (tutorialStarted)
            {
                // A run that ends during the tutorial counts as 0, so it never sets a record.
                distanceRunned = 0;
            }

            if (distanceRunned > playerData.distanceRecord)
            {
                playerData.distanceRecord = distanceRunned;
                // The score is reported as a whole number, with the fraction cut off.
                socialWrapper.ReportScore((long) distanceRunned);
                newDistanceRecord = true;
            }
		
            // The last-run panel replaces the game title the first time a run ends.
            if (!lastRunScore.transform.parent.gameObject.activeInHierarchy)
            {
                gameName.SetActive(false);
                lastRunScore.transform.parent.gameObject.SetActive(true);
            }

            lastRunScore.text = distanceRunned.ToString("#");
            bestScoreMainMenu.text = string.Format("Best {0}", playerData.distanceRecord.ToString("#"));
            foreach (var scoreLabel in bestDistanceScoreScreenshot)
            {
                scoreLabel.text = playerData.distanceRecord.ToString("#");
            }

            return newDistanceRecord;
        }
	
        public float GetPassedDistance()
        {
            // Tutorial distance is subtracted, so score counts only from tutorial completion.
            return position.z * -1 * DistanceModifier - tutorialDistancePassed;
        }

        private void OnChunkGenerated(Vector3 position)
        {
            // Only chunks generated at or before the marker's z adjust it. The marker takes the
            // height of the latest such chunk.
            if (position.z > previousRecordMark.position.z)
                return;

            var newPosition = previousRecordMark.position;
            newPosition.y = position.y;
            previousRecordMark.position = newPosition;
        }

        private void SpawnPreviousRecord()
        {
            //don't show other records if it's close to previous run
            if (playerData.distanceRecord < 5)
            {
                previousRecordMark.gameObject.SetActive(false);
                return;
            }

            // The record is converted from score units to world units. For example, a record of 30
            // puts the marker at local z 150.
            previousRecordMark.localPosition = new Vector3(0, 0,  playerData.distanceRecord / DistanceModifier);
            previousRecordMark.gameObject.SetActive(true);
        }
	
        public void LowerLevelHeight()
        {
            // Queues one more level drop, which Update carries out.
            additionalWorldHeight -= 1;
            cameraFollow.OnHeightChanged();
        }

        private void IncreaseSpeed(float deltaTime)
        {
            speedIncreaseTimeElapsed += deltaTime;

            // Returns early while a ramp is running, because the elapsed time then stays at
            // negative infinity.
            if (speedIncreaseTimeElapsed < increaseSpeedEverySeconds)
                return;

            //blocks new increases until the running one is finished
            speedIncreaseTimeElapsed = float.NegativeInfinity;
            StartCoroutine(IncreaseForwardSpeed());
        }

        private IEnumerator IncreaseForwardSpeed()
        {
            float oldForwardSpeed = forwardSpeed;
            // Each increase multiplies the speed. For example, with a rate of 1.1, a speed of 10
            // becomes 11.
            float newForwardSpeed = forwardSpeed * increaseSpeedRate;

            float t = 0;

            while(t < 1)
            {
                forwardSpeed = Mathf.Lerp(oldForwardSpeed, newForwardSpeed, t);
                yield return null;
                // t grows at half of real time, so a ramp takes about two seconds.
                t += Time.deltaTime * 0.5f;
            }

            forwardSpeed = newForwardSpeed;
            // Restarting the timer here spaces increases by increaseSpeedEverySeconds after each
            // ramp ends. A restart sets it back to -1, so a stopped ramp does not leave increases
            // blocked.
            speedIncreaseTimeElapsed = 0;
        }
    }
}
