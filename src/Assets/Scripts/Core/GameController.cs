/*
 * Runs a play session from the menu buttons: start (or the tutorial on first launch), game over,
 * revive, the share-record screen, return to menu and restart. Most transitions subscribe a
 * handler to EventsManager.OnTransitionFaded and then call guiController.ChangeState. Each handler
 * unsubscribes itself when the event is raised, so the world is started or reset once per click.
 * The static move flag is true only between a start or restart and the next game over or return to
 * menu. Game over waits one second. It then shows the gameover screen if a revive is allowed;
 * otherwise it ends at once, saving player data and logging a "played" event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Scripts.Core
{
	public class GameController : Singleton<GameController>
	{
		[SerializeField]
		private GameoverScreen gameoverScreen;
		[SerializeField]
		private ScreenshotHelper screenshotHelper;
		[SerializeField]
		private GameObject cheatButtons;

		private LevelMover levelMover;
		private GuiController guiController;

		/// <summary>
		/// Clip ids are resolved by name once, when the component is constructed, and reused by
		/// every Play call.
		/// </summary>
		private readonly int gameStarted = SoundManager.ClipNameToId("Play");
		private readonly int allCubesLost = SoundManager.ClipNameToId("AllCubesLost");
		private readonly int backToMain = SoundManager.ClipNameToId("BackToMain");

		/// <summary>
		/// A single cached WaitForSeconds is reused for every game over instead of a new one each
		/// time.
		/// </summary>
		private readonly WaitForSeconds gameOverDelay = new WaitForSeconds(1);

		/// <summary>
		/// Set in OnAllCubesLost and read after the delay in OnGameOverCountdownEnded, where it
		/// chooses the share-record screen over the start menu.
		/// </summary>
		private bool newDistanceRecord = false;

		/// <summary>
		/// PlayerPrefs.GetInt returns 0 for a missing key, so on a fresh install Start sends the
		/// player into the tutorial; GameDataManager.OnClearSavesClick writes 0 back under the same
		/// literal key.
		/// </summary>
		public const string TutorialPlayedKey = "TutorialPlayedKey";

		/// <summary>
		/// Only OnEnableTestAchievementsModeClick sets this; nothing here clears it.
		/// </summary>
		public static bool testAchievementsMode = false;

		public static bool move = false;

		void Awake()
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			// Time.timeScale is forced back to 1 here and again at game over, so neither scene
			// load nor the game-over sequence runs in slowed time.
			Time.timeScale = 1;

			// If the "Master" mixer is missing, the as-cast yields null and FindMatchingGroups
			// throws; if no group matches, group[0] throws.
			var masterMixture = Resources.Load("Master") as AudioMixer;
			var group = masterMixture.FindMatchingGroups("OtherEffects");
			SoundManager.Init(4, group[0]);

			EventsManager.OnAllCubesLost += OnAllCubesLost;

			// Cached so every later handler reuses the same LevelMover and GuiController
			// instances.
			levelMover = Singleton<LevelMover>.Instance;
			guiController = Singleton<GuiController>.Instance;
		}

		private void OnDestroy()
		{
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

		void OnDisable()
		{
			EventsManager.OnAllCubesLost -= OnAllCubesLost;
		}

		public void OnEnableTestAchievementsModeClick()
		{
			testAchievementsMode = true;
			cheatButtons.SetActive(true);
		}

		public void OnStartGameClick()
		{
			if (PlayerPrefs.GetInt(TutorialPlayedKey) == 0) {
				OnStartTutorialClick();
				return;
			}
			SoundManager.Play(gameStarted);
			// The normal start passes false to both calls, where OnStartTutorialClick passes true.
			Singleton<TutorialController>.Instance.SubscribeToGameEvents(false);
			Singleton<LevelGenerator>.Instance.UnsubscribeFromGameEvents(false);
			// The subscription comes before ChangeState, so StartGame is already registered when
			// the transition raises OnTransitionFaded.
			EventsManager.OnTransitionFaded += StartGame;
			guiController.ChangeState(GuiState.Gameplay);
		}

		private void StartGame()
		{
			// Unsubscribing first keeps one click from starting the game on every later fade.
			EventsManager.OnTransitionFaded -= StartGame;
			EventsManager.StartGame();
			move = true;
		}

		public void OnStartTutorialClick()
		{
			Singleton<TutorialController>.Instance.SubscribeToGameEvents(true);
			Singleton<LevelGenerator>.Instance.UnsubscribeFromGameEvents(true);
			EventsManager.OnTransitionFaded += StartGame;
			guiController.ChangeState(GuiState.Gameplay);
		}

		public void OnAllCubesLost()
		{
			SoundManager.Play(allCubesLost);
			move = false;

			// The record check is made now, while the run's distance is current, and kept for the
			// end of the countdown.
			newDistanceRecord = levelMover.CheckDistanceRecord();
			Time.timeScale = 1;

			StartCoroutine(DelayAfterGameOver());
		}

		private IEnumerator DelayAfterGameOver()
		{
			yield return gameOverDelay;

			// After the one-second pause, the gameover screen is shown only if CanRevive allows it
			// for the distance passed; otherwise the run ends immediately.
			if (gameoverScreen.CanRevive(levelMover.GetPassedDistance())) {
				guiController.ChangeState(GuiState.Gameover);
			}
			else {
				OnGameOverCountdownEnded();
			}
		}


		private void OnPlayedLogEvent()
		{
			PsdkSingleton<PsdkWrapper>.Instance.LogEvent("played", new Dictionary<string, object>{
				{"score", Mathf.RoundToInt(levelMover.GetPassedDistance())},
				{"revive", GameoverScreen.reviveUsed.ToString()},
				{"game_time", PsdkWrapper.GetTimeForLogEvents() / 60},
				{"fail_reason", PlayerTowerController.lastObstacle.ToString()}
			});
		}

		public void OnGameOverCountdownEnded()
		{
			// Both branches then save player data and log the run, so every game over is saved and
			// logged once it reaches this method.
			if (newDistanceRecord) {
				screenshotHelper.PrepareGuiScreenshot();
				guiController.ChangeState(GuiState.ShareDistanceRecord);
			}
			else {
				SoundManager.Play(backToMain);
				// Clearing the level is deferred to the next OnTransitionFaded, which follows the
				// change to the start menu.
				EventsManager.OnTransitionFaded += ResetBackgroundAfterGameover;
				guiController.ChangeState(GuiState.StartMenu);
			}
			GameDataManager.SavePlayerData();
			OnPlayedLogEvent();
		}

		private void ResetBackgroundAfterGameover()
		{
			EventsManager.OnTransitionFaded -= ResetBackgroundAfterGameover;
			OnReturnToMainMenu();
		}

		public void Revive()
		{
			SoundManager.Play(gameStarted);
			// Revive does not set move; it plays the start sound and hands the rest to
			// PlayerTowerController.
			Singleton<PlayerTowerController>.Instance.Revive();
		}

		public void OnReturnToMainMenu()
		{
			// Recycles every pooled object, resets the themes and raises Restart, but starts no
			// new run.
			move = false;
			ObjectPool.RecycleAll();
			Singleton<Themes.ThemesPool>.Instance.OnRestart();
			EventsManager.Restart();
		}

		public void OnRestartClick()
		{
			SoundManager.Play(gameStarted);
			EventsManager.OnTransitionFaded += RestartGame;
			guiController.ChangeState(GuiState.Gameplay);
		}

		/// <summary>
		/// Performs the same reset steps as OnReturnToMainMenu, then starts a new run within a
		/// single fade.
		/// </summary>
		private void RestartGame()
		{
			EventsManager.OnTransitionFaded -= RestartGame;
			ObjectPool.RecycleAll();
			Singleton<Themes.ThemesPool>.Instance.OnRestart();
			EventsManager.Restart();
			EventsManager.StartGame();
			move = true;
		}
	}
}
