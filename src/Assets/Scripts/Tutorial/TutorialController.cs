/*
 * Runs six tutorial steps in a fixed order during a tutorial game. While subscribed to game
 * events, StartTutorial resets to the first step, generates the start chunks and activates that
 * step. Each completed step advances the index; the next step waits until its needed cell is
 * visible as the player moves forward, then activates and shows its description, pausing the game
 * except for the input step. After the last step it unsubscribes, stores TutorialPlayedKey and
 * raises TutorialCompleted. Every chunk generated meanwhile comes from the current step's
 * parameters, with height accumulated in levelGenerator.chunkHeight.
 */
using Assets.Scripts.Level;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Core;

namespace Assets.Scripts.Tutorial
{
    public class TutorialController : Singleton<TutorialController>
    {
        /// <summary>
        /// Must match the steps filled in Awake; the index reaching this value means the tutorial
        /// is finished.
        /// </summary>
        private const int tutorialsCount = 6;

        [SerializeField]
        private GameObject tutorialDescriptionRoot;

        [SerializeField]
        private TMP_Text tutorualDescription;

        [SerializeField]
        private GameObject arrows;

        [SerializeField]
        private Image tutorialDescriptionTrigger;

        private BackgroundSoundController backgroundSoundController;
        private PlayerMapLinker playerMapLinker;
        private ChunkGenerator chunkGenerator;
        private LevelGenerator levelGenerator;

        private int currentTutorialIndex;
        private readonly ChunkParameters chunkParameters = new ChunkParameters();

        private ITutorialStep[] tutorialSteps = new ITutorialStep[tutorialsCount];
        private ITutorialStep currentTutorial;
        /// <summary>
        /// The input step keeps the game running and hides the arrows when done; the wall-hit index
        /// sets the last argument of GenerateTutorialChunk.
        /// </summary>
        private int wallHitTutorialIndex;
        private int inputTutorialIndex;
        private bool subscridedToGameEvents;
        private bool monitorCellForTutorial;

        private void Awake()
        {
            chunkGenerator = GetComponent<ChunkGenerator>();
            backgroundSoundController = Singleton<BackgroundSoundController>.Instance;
            playerMapLinker = Singleton<PlayerMapLinker>.Instance;
            EventsManager.OnTutorialStepCompleted += OnTutorialStepCompleted;
            levelGenerator = Singleton<LevelGenerator>.Instance;

            tutorialSteps[0] = new InputTutorial();
            inputTutorialIndex = 0;
            tutorialSteps[1] = new CubeCollectionTutorial();
            tutorialSteps[2] = new WallHitTutorial();
            wallHitTutorialIndex = 2;
            tutorialSteps[3] = new BulletTimeTutorial();
            tutorialSteps[4] = new ShovelBonusTutorial();
            tutorialSteps[5] = new GhostBonusTutorial();

            ResetTutorial();
        }

        private void ResetTutorial()
        {
            tutorialDescriptionTrigger.raycastTarget = false;
            // Chunk height restarts at 0 so the first tutorial chunk starts at the bottom.
            levelGenerator.chunkHeight = 0;

            currentTutorialIndex = 0;
            currentTutorial = tutorialSteps[0];
            arrows.SetActive(true);
        }

        private void OnDestroy()
        {
            EventsManager.OnChunkRecycled -= OnChunkRecycled;
            EventsManager.OnTutorialStepCompleted -= OnTutorialStepCompleted;
            EventsManager.OnStartGame -= StartTutorial;
            EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;
        }

        private void OnPlayerMovedForward(int playerZ)
        {
            // Monitoring is switched on only after a step completes, and the check runs on every
            // forward move.
            if (monitorCellForTutorial && playerMapLinker.IsCellVisible(currentTutorial.NeededCellToShowTutorial()))
            {
                monitorCellForTutorial = false;
                ActivateTutorial();
            }
        }

        public void SubscribeToGameEvents(bool subscribe)
        {
            // The description is hidden on every call; repeated calls with the same value change
            // nothing else.
            tutorialDescriptionRoot.SetActive(false);

            if (subscridedToGameEvents == subscribe)
            {
                return;
            }

            subscridedToGameEvents = subscribe;

            if (!subscribe)
            {
                EventsManager.OnChunkRecycled -= OnChunkRecycled;
                EventsManager.OnStartGame -= StartTutorial;
                EventsManager.OnPlayerMovedForward -= OnPlayerMovedForward;

                // Leaving before the last step resets the current step and tells LevelMover the
                // tutorial was canceled.
                if (currentTutorialIndex != tutorialsCount)
                {
                    currentTutorial.ResetValues();
                    Singleton<LevelMover>.Instance.TutorialCanceled();
                }
            }
            else
            {
                EventsManager.OnChunkRecycled += OnChunkRecycled;
                EventsManager.OnStartGame += StartTutorial;
                EventsManager.OnPlayerMovedForward += OnPlayerMovedForward;
            }
        }

        private void OnTutorialStepCompleted()
        {
            // Finishing the input step closes its description, hides the arrows and lets the
            // trigger image take taps for later descriptions.
            if (currentTutorialIndex == inputTutorialIndex)
            {
                OnTutorialDescriptionClick();

                arrows.SetActive(false);
                tutorialDescriptionTrigger.raycastTarget = true;
            }

            currentTutorialIndex++;

            if (currentTutorialIndex == tutorialsCount)
            {
                monitorCellForTutorial = false;
                SubscribeToGameEvents(false);

                PlayerPrefs.SetInt("TutorialPlayedKey", 1);
                PlayerPrefs.Save();

                EventsManager.TutorialCompleted();
            }
            else
            {
                currentTutorial = tutorialSteps[currentTutorialIndex];
                // The next step is reset now but activated only once its needed cell becomes
                // visible.
                currentTutorial.ResetValues();

                monitorCellForTutorial = true;
            }
        }

        private void ActivateTutorial()
        {
            currentTutorial.SetActive();
            ShowTutorialDescription();
        }

        private void ShowTutorialDescription()
        {
            var messageText = currentTutorial.GetMessageText();
            // A step without a message gets no description and no pause.
            if (string.IsNullOrEmpty(messageText))
            {
                return;
            }

            tutorualDescription.text = messageText;
            tutorialDescriptionRoot.SetActive(true);
            // The input step is not paused because the player must move to complete it.
            if (currentTutorialIndex != inputTutorialIndex)
            {
                Pause(true);
            }
        }

        public void OnTutorialDescriptionClick()
        {
            tutorialDescriptionRoot.SetActive(false);
            Pause(false);
        }

        private void Pause(bool pause)
        {
            backgroundSoundController.PauseRunningSound(pause);
            GuiController.paused = pause;
            // A time scale of 0 freezes scaled-time play until the description is dismissed.
            Time.timeScale = pause ? 0 : 1;
        }

        private void OnChunkRecycled()
        {
            GenerateChunk();
        }

        private void StartTutorial()
        {
            // A step left by an earlier tutorial run drops its handlers and counts.
            currentTutorial.ResetValues();
            ResetTutorial();
            chunkGenerator.OnRestart();
            StartCoroutine(GenerateStartChunks());
            EventsManager.TutorialStarted();
        }

        /// <summary>
        /// Start chunk and two tutorial chunks one frame apart, then after a second the current
        /// step is activated directly, without cell monitoring.
        /// </summary>
        private System.Collections.IEnumerator GenerateStartChunks()
        {
            chunkGenerator.GenerateStartChunk();
            yield return null;
            GenerateChunk();
            yield return null;
            GenerateChunk();

            yield return new WaitForSeconds(1f);

            currentTutorial.ResetValues();
            currentTutorial.SetActive();
            ShowTutorialDescription();
        }

        private void GenerateChunk()
        {
            // The chunk is built at the current height, then the height advances by the step's
            // value; the input step returns 0, so its chunks share one base.
            var height = currentTutorial.GetChunkHeight();
            chunkGenerator.GenerateTutorialChunk(currentTutorial.GetChunkParameters(), levelGenerator.chunkHeight, currentTutorial.GetChunkTemplateIndex(), currentTutorialIndex == wallHitTutorialIndex);
            levelGenerator.chunkHeight += height;

            currentTutorial.TutorialChunkGenerated();
        }
    }
}
