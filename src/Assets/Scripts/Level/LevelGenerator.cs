/*
 * Drives level generation from game events and keeps the running difficulty. A game start resets
 * the counters and generates one start chunk followed by two regular chunks, one frame apart.
 * After that, each recycled chunk triggers exactly one new chunk. Before each chunk, the
 * difficulty advances on a timer, and the per-chunk amounts of cubes, coins, chests, obstacles and
 * bonuses are drawn through GenerateValue, which weights its pick by the current difficulty. Game
 * settings must arrive before a game starts, because most values read from them. During the
 * tutorial, chunk generation can be switched off through UnsubscribeFromGameEvents.
 */
using System;
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.Level
{
    public class LevelGenerator : Singleton<LevelGenerator>
    {
        private const int DefaultDifficulty = 0;

        /// <summary>
        /// Added to after every regular chunk. It trails cubesGiven, and chests stay off while it
        /// is under 5.
        /// </summary>
        [NonSerialized] public int chunkHeight;

        private ChunkGenerator chunkGenerator;
        private GameSettingsData gameSettingsData;

        private readonly ChunkParameters chunkParameters = new ChunkParameters();

        private Transform transform;

        /// <summary>
        /// Running total of the base cubes drawn for every chunk since the restart. Extra-life
        /// cubes are not counted.
        /// </summary>
        private int cubesGiven;

        private int difficulty;

        private float lastDifficultyCheckTime;
        private int currentDifficultyStepIndex;
        private int difficultyStepsPassedCounter;
        private bool subscridedToGameEvents = true;
	
        void Awake()
        {
            transform = base.transform;
            chunkGenerator = GetComponent<ChunkGenerator>();

            EventsManager.OnChunkRecycled += OnChunkRecycled;
            EventsManager.OnStartGame += OnRestart;
            EventsManager.OnGameSettingsLoaded += GameSettingsLoaded;
            EventsManager.OnTutorialCompleted += OnTutorialCompleted;
        }
	
        /// <summary>
        /// Called durning tutorial, unsubscribing prevents next levels from being generated while tutorial
        /// </summary>
        public void UnsubscribeFromGameEvents(bool unsubscribe)
        {
            // If the requested state is already current, nothing happens, so handlers are never
            // added twice. For example, calling with false while still subscribed simply returns.
            if (subscridedToGameEvents == !unsubscribe)
            {
                return;
            }

            subscridedToGameEvents = !unsubscribe;
            if (unsubscribe)
            {
                EventsManager.OnChunkRecycled -= OnChunkRecycled;
                EventsManager.OnStartGame -= OnRestart;
            }
            else
            {
                EventsManager.OnChunkRecycled += OnChunkRecycled;
                EventsManager.OnStartGame += OnRestart;
            }
        }

        private void TestDistributor()
        {
            float distr = 0.5f;
            int min = 0;
            int max = 50;
            int value = GenerateValue(min, max, distr);

            Debug.LogFormat("GetTest diff: {4} min:{0} max:{1} distr:{2} value - {3}", min, max, distr, value, difficulty);
        }

        void OnDisable()
        {
            EventsManager.OnChunkRecycled -= OnChunkRecycled;
            EventsManager.OnStartGame -= OnRestart;
            EventsManager.OnGameSettingsLoaded -= GameSettingsLoaded;
            EventsManager.OnTutorialCompleted -= OnTutorialCompleted;
        }

        private void OnTutorialCompleted()
        {
            UnsubscribeFromGameEvents(false);
            lastDifficultyCheckTime = Time.time;

        }

        private void OnRestart()
        {
            //level info
            chunkHeight = 0;
            cubesGiven = 0;
            difficulty = DefaultDifficulty;
            // Starts the steps-passed counter at the number of difficulty stages defined in the
            // settings.
            difficultyStepsPassedCounter = gameSettingsData.difficultyStageDurationsInSec.Count;

            // The difficulty timer restarts here, so the first stage is timed from the game start.
            lastDifficultyCheckTime = Time.time;
            currentDifficultyStepIndex = 0;
            transform.position = Vector3.zero;
		
            chunkGenerator.OnRestart();
            GenerateFirstPartOfChunks();
        }
	
        private void GenerateFirstPartOfChunks()
        {
            StartCoroutine(GenerateStartChunks());
        }

        private IEnumerator GenerateStartChunks()
        {
            // The frame pauses spread the three chunk builds over separate frames.
            GenerateStartChunk();
            yield return null;

            GenerateChunk();
            yield return null;

            GenerateChunk();
        }

        private void OnChunkRecycled()
        {
            GenerateChunk();
        }
	
        public void GameSettingsLoaded(GameSettingsData loadedGameSettingsData)
        {
            gameSettingsData = loadedGameSettingsData;
		  
            difficultyStepsPassedCounter = gameSettingsData.difficultyStageDurationsInSec.Count;
        }

        private void GenerateStartChunk()
        {
            chunkGenerator.GenerateStartChunk();
        }
	
        private void GenerateChunk()
        {
            chunkGenerator.GenerateChunk(GenerateParamsForChunk(), chunkHeight);

            // The height grows by a weighted value between 0 and the cubes handed out but not yet
            // added to the height.
            chunkHeight += GenerateValue(0, cubesGiven - chunkHeight, gameSettingsData.cubesDistribution, false);
        }

        private void IncreaseDifficulty()
        {
            // Each stage lasts its own configured number of seconds. A check made earlier than
            // that leaves the difficulty unchanged.
            if (Time.time - lastDifficultyCheckTime < gameSettingsData.difficultyStageDurationsInSec[currentDifficultyStepIndex])
                return;

            lastDifficultyCheckTime = Time.time;

            ++currentDifficultyStepIndex;
            // Passing the last stage wraps the index back to 0 and lowers the difficulty by
            // difficultyStepIncrement - 1 instead of raising it. For example, with an increment of
            // 3 the difficulty drops by 2. Every other stage raises it by 1.
            if (currentDifficultyStepIndex >= gameSettingsData.difficultyStageDurationsInSec.Count)
            {
                currentDifficultyStepIndex = 0;
                ++difficultyStepsPassedCounter;
                difficulty -= gameSettingsData.difficultyStepIncrement - 1;
            }
            else
            {
                ++difficulty;
            }

            // Capped at the generator's maximum, but there is no lower bound here.
            if (difficulty > chunkGenerator.maxChunkDifficulty)
            {
                difficulty = chunkGenerator.maxChunkDifficulty;
            }
		
            // The theme stage changes after every completed stage, wrapping ones included.
            ThemesLocator.ChangeStage();
        }

        private ChunkParameters GenerateParamsForChunk()
        {
            IncreaseDifficulty();

            chunkParameters.cubesAmount = GenerateValue(1, gameSettingsData.cubesMaxPerChunk, gameSettingsData.cubesDistribution, false);
            cubesGiven += chunkParameters.cubesAmount;

            int playerCubes = PlayerTowerController.GetCubesCount();

            if (playerCubes >= gameSettingsData.tryKeepPlayerLivesMin)
            {
                //don't give extra lives if player has many lives
                if(UnityEngine.Random.value > gameSettingsData.extraLivePossibility)
                    {
                        chunkParameters.cubesAmount++;
                }
            }
            else
            {
                // The upper bound of the integer Random.Range is exclusive. For example, a minimum
                // of 5 with 2 player cubes adds 1 or 2 cubes. When the gap is only 1, the call
                // returns 1.
                int additionalCubesAmount = UnityEngine.Random.Range(1, gameSettingsData.tryKeepPlayerLivesMin - playerCubes);
                chunkParameters.cubesAmount += additionalCubesAmount;
            }

            chunkParameters.coinsAmount = GenerateValue(0,  gameSettingsData.coinsMaxPerChunk, gameSettingsData.coinsDistribution);
            // Chests are withheld until the level height reaches 5.
            chunkParameters.chestAmount = chunkHeight < 5 ? 0 : GenerateValue(0,  gameSettingsData.chestMaxPerChunk, gameSettingsData.chestDistribution);
			

            chunkParameters.rollingObstaclesAmount = GenerateValue(0,  gameSettingsData.rollingObstaclesMaxPerChunk, gameSettingsData.rollingObstaclesDistribution);
            chunkParameters.trapObstaclesAmount = GenerateValue(0,  gameSettingsData.trapObstaclesMaxPerChunk, gameSettingsData.trapObstaclesDistribution);

            chunkParameters.shovelBonusAmount = GenerateValue(0,  gameSettingsData.shovelBonusMaxPerChunk, gameSettingsData.shovelBonusDistribution);
            chunkParameters.slowMotionBonusAmount = GenerateValue(0, gameSettingsData.slowMotionBonusMaxPerChunk, gameSettingsData.slowMotionBonusDistribution);
            chunkParameters.ghostBonusAmount = GenerateValue(0,  gameSettingsData.ghostMaxPerChunk, gameSettingsData.ghostBonusDistribution);

			if (GameController.testAchievementsMode)
		    {
			    ++chunkParameters.chestAmount;
			    chunkParameters.coinsAmount += 5;
			    
				chunkParameters.shovelBonusAmount += 3;
				chunkParameters.slowMotionBonusAmount += 3;
				chunkParameters.ghostBonusAmount += 3;
			}

            // Each chunk may use a difficulty range of the current level and the level above it.
            chunkParameters.minDifficulty = difficulty;
            chunkParameters.maxDifficulty = difficulty+1;

            return chunkParameters;
        }

        private int GenerateValue(int min, int max, float exponent, bool allowZero = true)
        {
            // There is one bucket for each whole value from min to max. For example, min 1 and max
            // 6 give six buckets.
            int[] frequency = new int[max + 1 - min];

            for (int i = 0; i < frequency.Length; ++i)
                frequency[i] = 0;
		
            // The sample count scales with max, not with the width of the range. For example, max
            // 10 takes 50 samples.
            int testsCount = max * 5; 

            for (int i = 0; i < testsCount ; ++i)
            {
                var valueToTest = RandomFromDistribution.RandomRangeExponential(min, max, exponent, RandomFromDistribution.Direction_e.Right);
                int indexToIncrement = Mathf.RoundToInt(valueToTest) - min;
                ++frequency[indexToIncrement];
            }

            // The difficulty, as a share of the maximum, picks a bucket. For example, with max 50
            // (51 buckets), difficulty 2 of 4 gives 50% and bucket 25.
            float difficultyPercent = (float) difficulty * 100 / chunkGenerator.maxChunkDifficulty;
            int index = Mathf.RoundToInt((frequency.Length - 1) * difficultyPercent * 0.01f);
            // The result is the number of samples that fell into the chosen bucket, not the
            // bucket's value. The two clamps below then keep it at or above 1 when zero is
            // disallowed, and at or below max.
            int resultValue = frequency[index];

            if (!allowZero && resultValue < 1)
            {
                resultValue = 1;
            }

            if (resultValue > max)
            {
                resultValue = max;
            }
            return resultValue;
        }
    }
}
