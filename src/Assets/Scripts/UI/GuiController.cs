/*
 * Shows and hides groups of UI panels by GuiState, usually behind a full-screen image that fades
 * in, swaps the panels while opaque, and fades back out. Awake fills the states map from
 * serialized panels, so every ChangeState call depends on it, and the current state starts at
 * GuiState's default value, which needs its own entry. Fades run on unscaled time, so they still
 * play while Time.timeScale is zero during pause. Resuming from pause counts down 3-2-1 in real
 * seconds and restores time only when the OnTransitionFaded event fires at the fade's peak; going
 * home hooks the same event to reset the game.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using System.Collections;
using System.Collections.Generic;
using TabTale.Plugins.PSDK;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class GuiController : Singleton<GuiController>
	{
		[SerializeField] GameObject gameplay;
		[SerializeField] GameObject store;
		[SerializeField] GameObject[] shareDistanceRecord;
		[SerializeField] GameObject pauseMenu;
		[SerializeField] GameObject startMenu;
		[SerializeField] GameObject gameover;
		[SerializeField] GameObject[] dailyPrize;
		[SerializeField] GameObject notification;
		[SerializeField] GameObject skinScroller;
		[SerializeField] GameObject tutorial;
		[SerializeField] GameObject settings;
		[SerializeField] GameObject[] shareProgress;
		[SerializeField] TMP_Text pauseMenuContdown;
		[SerializeField] GameObject pausePopUp;

		[Space(10)]
		[SerializeField] AnimationCurve fadeCurve;
		[SerializeField] Image transitionFade;
		[SerializeField] float transitionFadeSpeed = 2f;
		/// <summary>
		/// Cached copy of the fade image colour; only its alpha changes, and Awake sets it to 1 so
		/// the game starts behind an opaque cover that a fade to 0 removes.
		/// </summary>
		Color transitionColor;

		[Space(10)]
		[SerializeField] GameoverScreen gameoverScreen;
		[SerializeField] BulletTimeButton bulletTimeButton;
		[SerializeField] ShareProgressScreen shareProgressScreen;

		[Space(10)]
		[SerializeField] Image[] shareIcons;
		[SerializeField] Sprite androidShareIcon;


		[HideInInspector]
		public static bool paused;

		readonly Dictionary<GuiState, GameObject[]> states = new Dictionary<GuiState, GameObject[]>(10);

		PsdkWrapper psdkWrapper;
		GuiState state;
		/// <summary>
		/// State before the last ChangeState; it picks the transition style and speed.
		/// </summary>
		GuiState prevState;
		BackgroundSoundController backgroundSoundController;
		GameController gameController;
		CoinsCounter coinsCounter;
		/// <summary>
		/// Cached and on scaled time, so the pre-menu delay stretches or stalls with
		/// Time.timeScale.
		/// </summary>
		readonly WaitForSeconds delayBetweenAnimations = new WaitForSeconds(1f);

		int pauseSound;
		int pauseCountDown;
		int unpaused;
		int backToMainSound = SoundManager.ClipNameToId("BackToMain");

		/// <summary>
		/// Real time when the app went to the background, compared on resume in OnApplicationPause.
		/// </summary>
		float appPausedAt;

		void Awake()
		{
			transitionColor = transitionFade.color;
			transitionColor.a = 1f;
			transitionFade.color = transitionColor;

			coinsCounter = GetComponent<CoinsCounter>();
			backgroundSoundController = BackgroundSoundController.Instance;
			gameController = GameController.Instance;

			pauseSound = SoundManager.ClipNameToId("Pause");
			pauseCountDown = SoundManager.ClipNameToId("Pause_Countdown");
			unpaused = SoundManager.ClipNameToId("Unpaused");

			EventsManager.OnPlayerDataLoaded += gameoverScreen.OnPlayerDataLoaded;
			EventsManager.OnPlayerDataLoaded += shareProgressScreen.OnPlayerDataLoaded;

			EventsManager.OnGameSettingsLoaded += bulletTimeButton.OnGameSettingsLoaded;
			EventsManager.OnGameSettingsLoaded += gameoverScreen.OnGameSettingsLoaded;

			// Each state maps to the panels it shows; DailyPrize, ShareDistanceRecord and
			// ShareProgress use their serialized arrays directly, so all their elements toggle
			// together.
			states.Add(GuiState.Gameplay, new[] { gameplay });
			states.Add(GuiState.StartMenu, new[] { startMenu, skinScroller });
			states.Add(GuiState.Gameover, new[] { gameover });
			states.Add(GuiState.Store, new[] { store });
			states.Add(GuiState.DailyPrize, dailyPrize);
			states.Add(GuiState.Tutorial, new[] { tutorial });
			states.Add(GuiState.Settings, new[] { settings });
			states.Add(GuiState.AskAboutNotification, new[] { notification });
			states.Add(GuiState.ShareDistanceRecord, shareDistanceRecord);
			states.Add(GuiState.Pause, new[] { pauseMenu });
			states.Add(GuiState.ShareProgress, shareProgress);

			psdkWrapper = PsdkSingleton<PsdkWrapper>.Instance;

			// On Android every share icon takes the Android sprite and is resized to that sprite's
			// native pixel size.
			if (Application.platform == RuntimePlatform.Android)
			{
				foreach (Image iconImage in shareIcons)
				{
					iconImage.sprite = androidShareIcon;
					iconImage.SetNativeSize();
				}
			}

		}

		void OnDisable()
		{
			EventsManager.OnPlayerDataLoaded -= gameoverScreen.OnPlayerDataLoaded;
			EventsManager.OnGameSettingsLoaded -= gameoverScreen.OnGameSettingsLoaded;
			EventsManager.OnGameSettingsLoaded -= bulletTimeButton.OnGameSettingsLoaded;
			EventsManager.OnPlayerDataLoaded -= shareProgressScreen.OnPlayerDataLoaded;
		}

		/// <summary>
		/// Order matters: redirects and side effects read the old state, then the hide and show
		/// arrays are looked up, state and prevState shift, and one of three transitions runs.
		/// Example: leaving Gameover for StartMenu before the first daily prize goes to DailyPrize
		/// instead, with a normal-speed fade.
		/// </summary>
		public void ChangeState(GuiState newState)
		{
			//always show DailyPrize after game
			if (!DailyPrize.firstPrizeReceived
				&& (state == GuiState.Gameover || state == GuiState.Gameplay || state == GuiState.ShareDistanceRecord)
				&& newState == GuiState.StartMenu)
			{
				newState = GuiState.DailyPrize;
			}

			// Checked against the old values, so this fires when leaving ShareDistanceRecord after
			// it was entered from Gameplay or Gameover.
			if ((prevState == GuiState.Gameplay || prevState == GuiState.Gameover) 
				&& state == GuiState.ShareDistanceRecord)
			{
                    psdkWrapper.ShowSceneTransition();
            }

			if (newState == GuiState.Store)
			{
				// Every store entry logs RV_impression; game_time is the helper's value divided by
				// 60.
				PsdkSingleton<PsdkWrapper>.Instance.LogEvent("RV_impression", new Dictionary<string, object>()
				{
					{"game_time", PsdkWrapper.GetTimeForLogEvents() / 60},
					{"type", "COINS"}
				});
			}


			// Gets the final state, after any DailyPrize redirect.
			backgroundSoundController.SwitchAmbient(newState);

			// Looked up before state changes; a state with no entry in the map throws
			// KeyNotFoundException here.
			GameObject[] hidingGameObjects = states[state];
			GameObject[] showingGameObjects = states[newState];

			prevState = state;
			state = newState;

			// Gameplay or Gameover to StartMenu uses ReturnToMainMenu, which waits one extra
			// second first only when coming from Gameover.
			if (prevState == GuiState.Gameover || prevState == GuiState.Gameplay)
			{
				//animate before main menu
				if (state == GuiState.StartMenu)
				{
					StartCoroutine(ReturnToMainMenu(hidingGameObjects, showingGameObjects, prevState != GuiState.Gameplay, transitionFadeSpeed));
					return;
				}
			}
			// Entering Pause swaps panels at once with no fade, raising TransitionFaded
			// immediately.
			if (state == GuiState.Pause)
			{
				OnTransition(hidingGameObjects, showingGameObjects);
			}
			else
			{
				float speed = transitionFadeSpeed;

				// Doubling halves each fade: at the default speed of 2, each half takes about 0.5
				// s normally and 0.25 s here.
				if (state == GuiState.Gameover //to gameover
				   || (prevState == GuiState.Gameover && state == GuiState.Gameplay) //fast from gameover to gameplay
				   || prevState == GuiState.Pause) //from pause
				{
					speed *= 2f;
				}

				StartCoroutine(MakeTransition(hidingGameObjects, showingGameObjects, speed));
			}
		}

		void SetOriginOfScreen(GuiState guiState)
		{
		}

		/// <summary>
		/// Panels swap only at full opacity, so the change stays hidden; OnTransition raises
		/// TransitionFaded at that moment.
		/// </summary>
		IEnumerator MakeTransition(GameObject[] hide, GameObject[] show, float speed)
		{
			yield return FadeTransitionImage(0f, 1f, speed);

			OnTransition(hide, show);

			yield return FadeTransitionImage(1f, 0f, speed);
		}

		/// <summary>
		/// Same fade in and out as MakeTransition, but swaps no panels; only the event fires at the
		/// peak.
		/// </summary>
		IEnumerator FlashScreenCoroutine(float speed)
		{
			yield return FadeTransitionImage(0f, 1f, speed);

			EventsManager.TransitionFaded();

			yield return FadeTransitionImage(1f, 0f, speed);
		}

		/// <summary>
		/// Swaps panels itself rather than through OnTransition, and always shows the green cross,
		/// since it only runs for StartMenu, where ShowGreenCrossState is true.
		/// </summary>
		IEnumerator ReturnToMainMenu(GameObject[] hide, GameObject[] show, bool playGameOverAnimation, float speed)
		{
			if (playGameOverAnimation)
			{
				yield return delayBetweenAnimations; //ждем пока отыграется анимация на заднем плане
			}

			yield return FadeTransitionImage(0f, 1f, speed);

			EventsManager.TransitionFaded();

			foreach (GameObject objToHide in hide)
			{
				objToHide.SetActive(false);
			}
			foreach (GameObject objToShow in show)
			{
				objToShow.SetActive(true);
			}

			coinsCounter.SetGreenCrossVisible(true);

			yield return FadeTransitionImage(1f, 0f, speed);
		}

		void ShowInterstitial()
		{
			psdkWrapper.ShowSessionStart();
		}

		void OnApplicationPause(bool pauseStatus)
		{
			if (pauseStatus)
			{
				appPausedAt = Time.realtimeSinceStartup;

				// OnPauseClick itself does nothing unless GameController.move is true.
				if (state == GuiState.Gameplay) OnPauseClick();
			}
			else
			{
				// A background stay over an hour restarts the scene; one over 300 seconds shows a
				// session start ad.
				if ((Time.realtimeSinceStartup - appPausedAt) / 60 > 60f)
				{
					// Example: 4000 s away gives about 66.7 after dividing by 60, so build index 1
					// loads; 400 s falls through to the 300-second branch.
					SceneManager.LoadScene(1); //restart
				}
				else if (Time.realtimeSinceStartup - appPausedAt > 300f)
				{
					psdkWrapper.ShowSessionStart(false);
				}
			}
		}

		/// <summary>
		/// Raises TransitionFaded before toggling, so one-shot subscribers such as OnUnpause and
		/// RecycleScene run while the cover is opaque, except on the instant Pause swap; the green
		/// cross follows the new state.
		/// </summary>
		void OnTransition(GameObject[] hide, GameObject[] show)
		{
			EventsManager.TransitionFaded();

			foreach (GameObject gameObject in hide)
			{
				gameObject.SetActive(false);
			}
			foreach (GameObject gameObject in show)
			{
				gameObject.SetActive(true);
			}

			coinsCounter.SetGreenCrossVisible(ShowGreenCrossState(state));
		}

		public void FlashScreen()
		{
			StartCoroutine(FlashScreenCoroutine(transitionFadeSpeed));
		}

		/// <summary>
		/// t grows by unscaledDeltaTime times speed, so a fade lasts about 1/speed real seconds
		/// whatever Time.timeScale is, with alpha shaped by fadeCurve. The loop exits before using
		/// t = 1, so the final alpha is set after it.
		/// </summary>
		IEnumerator FadeTransitionImage(float from, float to, float speed)
		{
			//block raycasts from touches if transition image is still visible
			if (from < 0.1f)
			{
				transitionFade.raycastTarget = true;
			}

			float t = 0;
			while (t < 1f)
			{
				transitionColor.a = Mathf.Lerp(from, to, fadeCurve.Evaluate(t));
				transitionFade.color = transitionColor;

				yield return null;

				t += Time.unscaledDeltaTime * speed;
			}

			//unblock raycasts from touches if transition image is invisible
			if (to < 0.1f)
			{
				transitionFade.raycastTarget = false;
			}

			transitionColor.a = to;
			transitionFade.color = transitionColor;
		}

		/// <summary>
		/// Sets startState's panels at once and only fades the cover out; prevState, ambient sound
		/// and green cross are left untouched. The current panels are hidden first unless they
		/// already belong to startState.
		/// </summary>
		public void FadeoutToState(GuiState startState)
		{
			if (state != startState)
			{
				GameObject[] hide = states[state];

				foreach (GameObject gameObject in hide)
				{
					gameObject.SetActive(false);
				}
			}

			state = startState;
			GameObject[] show = states[state];

			foreach (GameObject gameObject in show)
			{
				gameObject.SetActive(true);
			}

			StartCoroutine(FadeTransitionImage(1f, 0f, transitionFadeSpeed));
		}

		/// <summary>
		/// Logs iap_shop here, and ChangeState then logs RV_impression, so each store click sends
		/// two events.
		/// </summary>
		public void OnStoreClick()
		{
			PsdkSingleton<PsdkWrapper>.Instance.LogEvent("iap_shop", new Dictionary<string, object>()
			{
				{"game_time", PsdkWrapper.GetTimeForLogEvents() / 60},
				{"type", "COINS"}
			});

			ChangeState(GuiState.Store);
		}

		public void OnTutorialClick()
		{
			ChangeState(GuiState.Tutorial);
		}

		public void OnShareProgressClick()
		{
			ChangeState(GuiState.ShareProgress);
		}

		public void OnSettingsClick()
		{
			ChangeState(GuiState.Settings);
		}

		/// <summary>
		/// ShareDistanceRecord can't be opened from this button until the first daily prize is
		/// received.
		/// </summary>
		public void OnBestScoreClick()
		{
			if (!DailyPrize.firstPrizeReceived) return;

			ChangeState(GuiState.ShareDistanceRecord);
		}

		public GuiState GetCurrentState()
		{
			return state;
		}

		public void OnShowMoreAppsClick()
		{
			psdkWrapper.Show("moreApps");
		}

		#region Coins
		public void ShowSceneTransition()
		{
			psdkWrapper.ShowSceneTransition();
		}

		public void OnCoinsCounterClick()
		{
			// Acts only in states where ShowGreenCrossState shows the green cross.
			if (!ShowGreenCrossState(state)) return;

			OnStoreClick();
		}
		#endregion

		#region Pause

		/// <summary>
		/// The scale in effect is saved before being set to 0, so OnUnpause restores it rather than
		/// 1.
		/// </summary>
		public void OnPauseClick()
		{
			if (!GameController.move) return;

			SoundManager.Play(pauseSound);

			paused = true;

			pausePopUp.SetActive(true);
			pauseMenuContdown.text = string.Empty;

			ChangeState(GuiState.Pause);

			timeScaleOnPause = Time.timeScale;
			Time.timeScale = 0;
		}

		float timeScaleOnPause;
		/// <summary>
		/// True while the resume countdown runs; it blocks a second countdown and the home button
		/// until OnUnpause clears it.
		/// </summary>
		bool unpausedClicked;
		public void OnUnpauseClick()
		{
			if (unpausedClicked) return;
			unpausedClicked = true;

			pausePopUp.SetActive(false);
			StartCoroutine(UnPause());
		}

		/// <summary>
		/// Three 0.5 s steps in real time, 1.5 s in all, because WaitForSeconds would never finish
		/// at time scale 0. OnUnpause is subscribed before ChangeState so it catches the
		/// TransitionFaded raised at the peak of the fade out of Pause.
		/// </summary>
		IEnumerator UnPause()
		{
			pauseMenuContdown.text = "3";
			SoundManager.Play(pauseCountDown);

			yield return WaitForRealtimeSeconds(0.5f);

			pauseMenuContdown.text = "2";
			SoundManager.Play(pauseCountDown);

			yield return WaitForRealtimeSeconds(0.5f);

			pauseMenuContdown.text = "1";
			SoundManager.Play(pauseCountDown);

			yield return WaitForRealtimeSeconds(0.5f);

			SoundManager.Play(unpaused);

			EventsManager.OnTransitionFaded += OnUnpause;

			ChangeState(GuiState.Gameplay);
		}

		/// <summary>
		/// Unsubscribes itself, so it runs once per resume.
		/// </summary>
		void OnUnpause()
		{
			EventsManager.OnTransitionFaded -= OnUnpause;

			paused = false;

			unpausedClicked = false;
			Time.timeScale = timeScaleOnPause;
		}

		/// <summary>
		/// Counts down by unscaled frame time, one frame per loop, so it may overrun by up to a
		/// frame.
		/// </summary>
		IEnumerator WaitForRealtimeSeconds(float duration)
		{
			while (duration > 0)
			{
				duration -= Time.unscaledDeltaTime;

				yield return null;
			}

			yield break;
		}

		/// <summary>
		/// RecycleScene is subscribed first because ChangeState raises TransitionFaded on every
		/// path to StartMenu or its DailyPrize redirect.
		/// </summary>
		public void OnHomeClick()
		{
			if (unpausedClicked) return;

			EventsManager.OnTransitionFaded += RecycleScene;

			ChangeState(GuiState.StartMenu);
			SoundManager.Play(backToMainSound);
		}

		/// <summary>
		/// Leaving from pause resets Time.timeScale to 1, not to the saved scale, before handing
		/// off to GameController.OnReturnToMainMenu.
		/// </summary>
		void RecycleScene()
		{
			EventsManager.OnTransitionFaded -= RecycleScene;

			if (paused)
			{
				paused = false;
				Time.timeScale = 1f;
			}
			gameController.OnReturnToMainMenu();
		}

		/// <summary>
		/// False for the six listed states; StartMenu, Tutorial, Settings, AskAboutNotification,
		/// ShareProgress and any other state return true.
		/// </summary>
		private bool ShowGreenCrossState(GuiState newState)
		{
			if (newState == GuiState.Gameover
				|| newState == GuiState.Gameplay
				|| newState == GuiState.Pause
				|| newState == GuiState.ShareDistanceRecord
				|| newState == GuiState.Store
				|| newState == GuiState.DailyPrize)
				
			{
				return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Escape is also the Android back button in Unity. Gameplay pauses; StartMenu quits unless
		/// PSDKMgr.OnBackPressed returns true; every other state, Pause included, goes home.
		/// </summary>
		public void Update() {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				switch (state) {

				case GuiState.Gameplay:
					OnPauseClick ();
					return;

				case GuiState.StartMenu:
					if (PSDKMgr.Instance.OnBackPressed ()) {
						return;
					}

					Application.Quit ();
					return;

				default:
					OnHomeClick ();
					return;
				}
			}
		}
	}
}
