/*
 * Drives background music and sound-effect muting, and ties the pitch of scene sounds to time
 * scale. Start collects the active AudioSources into two lists: effects (all but the two themes)
 * for muting, and a list whose pitch Update sets each frame (all but those in ignoreTimeScale).
 * The musicOn and sfxOn flags are loaded from PlayerPrefs in Start and mirrored onto four toggles.
 * They are saved each time either mute method runs, and again on quit. SwitchAmbient takes a new
 * GUI state and compares it with the state from its previous call to decide which theme stops,
 * plays, pauses or fades in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Sound
{
    public class BackgroundSoundController : Singleton<BackgroundSoundController>
    {
        private const string MusicOnKey = "MusicOnKey";
        private const string SfxOnKey = "SfxOnKey";

        [SerializeField] private AnimationCurve fadeCurve;

        [Range(0f, 1f)] [SerializeField] private float maxVolume;
        [SerializeField] private float soundFadeSpeedFactor;

        [Space(10)] [SerializeField] private AudioSource gameThemeSource;
        [SerializeField] private AudioSource menuThemeSource;
        [SerializeField] private CommonToggle musicToggle;
        [SerializeField] private CommonToggle soundToggle;
        [SerializeField] private CommonToggle musicToggle_pause;
        [SerializeField] private CommonToggle soundToggle_pause;
        [SerializeField] private AudioSource runningAudioSource;
    
        /// <summary>
        /// Sources listed here are removed from timeScaledSounds in Start, so Update never changes
        /// their pitch.
        /// </summary>
        [Space(10)] [SerializeField] private List<AudioSource> ignoreTimeScale;
        private List<AudioSource> soundEffects;

        private List<AudioSource> timeScaledSounds;
        /// <summary>
        /// Fixed in Start, so sources created later are never pitch-scaled by Update.
        /// </summary>
        private int audioSourcesCount;

        private bool musicOn;
        private bool sfxOn;

        /// <summary>
        /// Holds the state passed to the last SwitchAmbient call; SwitchAmbient reads it and only
        /// overwrites it at its end.
        /// </summary>
        private GuiState previousGuiState;

        private void Awake()
        {
            // The main and pause toggles call the same handlers, so each pair changes one shared
            // flag.
            musicToggle.onClick.AddListener(MuteBGMusic);
            musicToggle_pause.onClick.AddListener(MuteBGMusic);

            soundToggle.onClick.AddListener(MuteSoundEffects);
            soundToggle_pause.onClick.AddListener(MuteSoundEffects);
        }
        private void Start()
        {
            // Only sources active at this moment are found. The theme sources are still in the
            // list here, so they stay in timeScaledSounds unless they are listed in
            // ignoreTimeScale.
            soundEffects = FindObjectsOfType<AudioSource>().ToList();
            
            timeScaledSounds = new List<AudioSource>(soundEffects);
            foreach (var audioSource in ignoreTimeScale)
                timeScaledSounds.Remove(audioSource);

            // Removed only after the copy above, so muting effects never touches the themes while
            // their pitch still follows time scale.
            soundEffects.Remove(gameThemeSource);
            soundEffects.Remove(menuThemeSource);
            
            audioSourcesCount = timeScaledSounds.Count;
            
            LoadSoundMuteSettings();
        }

        private void LoadSoundMuteSettings()
        {
            // Both flags are read before either mute call, because each mute call saves both flags
            // through SyncSoundToggles. Missing keys default to 1, so a first run starts with
            // music and effects on.
            musicOn = PlayerPrefs.GetInt(MusicOnKey, 1) == 1;
            sfxOn = PlayerPrefs.GetInt(SfxOnKey, 1) == 1;

            MuteBGMusic(musicOn);
            MuteSoundEffects(sfxOn);
            
            musicToggle.InitToggle(musicOn);
            musicToggle_pause.InitToggle(musicOn);
            soundToggle.InitToggle(sfxOn);
            soundToggle_pause.InitToggle(sfxOn);
        }

        /// <summary>
        /// Both mute methods end here, so all four toggles and the saved settings follow every
        /// change.
        /// </summary>
        private void SyncSoundToggles()
        {
            musicToggle.SetToggleState(musicOn);
            soundToggle.SetToggleState(sfxOn);
            
            musicToggle_pause.SetToggleState(musicOn);
            soundToggle_pause.SetToggleState(sfxOn);
            
            SaveSoundSettings();
        }
        
        public void OnInterstitialShown(bool shown)
        {
            // Mutes both themes while shown is true; with false they return to the musicOn
            // setting, so music the player switched off stays off. Neither the flag nor the saved
            // setting changes.
            var isMute = shown || musicOn == false;
            gameThemeSource.mute = isMute;
            menuThemeSource.mute = isMute;
        }

        /// <summary>
        /// True turns music on: the argument is the on state and is stored in the field of the same
        /// name.
        /// </summary>
        public void MuteBGMusic(bool musicOn)
        {
            this.musicOn = musicOn;
            
            gameThemeSource.mute = !musicOn;
            menuThemeSource.mute = !musicOn;
        
            SyncSoundToggles();
        }

        /// <summary>
        /// True turns effects on, as with MuteBGMusic; the two theme sources are not in
        /// soundEffects and are unaffected.
        /// </summary>
        private void MuteSoundEffects(bool soundOn)
        {
            sfxOn = soundOn;
            foreach (var effect in soundEffects)
                effect.mute = !soundOn;
        
            SyncSoundToggles();
        }

        public void SwitchAmbient(GuiState newState)
        {
            if (newState == GuiState.Gameplay)
                menuThemeSource.Stop();

            // Example: Gameplay to Pause passes this check, but the Pause case then stops the menu
            // theme again. Pause to StartMenu starts it, while Pause to Gameplay leaves it
            // stopped.
            if (previousGuiState == GuiState.Gameplay || (previousGuiState == GuiState.Pause && newState != GuiState.Gameplay))
                menuThemeSource.Play();

            switch (newState)
            {
                case GuiState.Gameplay:
                    runningAudioSource.UnPause();
                    // The game theme restarts from its beginning only when coming from StartMenu
                    // or Settings. From any other state it resumes where it paused; either way it
                    // fades in from silence.
                    StartCoroutine(PlayGameTheme(previousGuiState == GuiState.StartMenu || previousGuiState == GuiState.Settings));
                    break;

                case GuiState.Gameover:
                    gameThemeSource.Pause();
                    break;
                case GuiState.StartMenu:
                    gameThemeSource.Pause();
                    break;
                case GuiState.Pause:
                    runningAudioSource.Pause();
                    menuThemeSource.Stop();
                    gameThemeSource.Pause();
                    break;
                default:
                    runningAudioSource.Pause();
                    gameThemeSource.Pause();
                    break;
            }

            previousGuiState = newState;
        }

        public void PauseRunningSound(bool pause)
        {
            if (pause)
                runningAudioSource.Pause();
            else
                runningAudioSource.UnPause();
        }
        private void Update()
        {
            // While GuiController.paused is set, the pitch stays at 1 whatever timeScale is.
            // Otherwise a timeScale of 0.5 plays these sounds at half pitch.
            var currentPitch = GuiController.paused ? 1f : Time.timeScale; 
            for (var i = 0; i < audioSourcesCount; i++)
                timeScaledSounds[i].pitch = currentPitch;
        }

        private IEnumerator PlayGameTheme(bool fromStart)
        {
            if (fromStart)
            {
                gameThemeSource.Stop();
                gameThemeSource.Play();
            }
            else
            {
                gameThemeSource.UnPause();
            }
            yield return Fade(0f, maxVolume);
        }
        
        /// <summary>
        /// The curve input t grows by deltaTime times soundFadeSpeedFactor, so a factor of 2 fades
        /// in about half a second. The factor must be above zero for the loop to end, and the last
        /// line sets the exact target because t usually overshoots 1.
        /// </summary>
        private IEnumerator Fade(float from, float to)
        {
            var t = 0f;
            while (t < 1f)
            {
                gameThemeSource.volume = Mathf.Lerp(from, to, fadeCurve.Evaluate(t));
                yield return null;
                t += Time.deltaTime * soundFadeSpeedFactor;
            }

            gameThemeSource.volume = to;
        }

        /// <summary>
        /// Fades every given source linearly at the given speed. A fade up first sets each source
        /// to from and starts it, and a fade that ends below 0.1 stops the sources once they reach
        /// the target.
        /// </summary>
        private IEnumerator Fade(float from, float to, float speed, params AudioSource[] sources)
        {
            var count = sources.Length;
            if (to > 0f)
            {
                for (var i = 0; i < count; i++)
                {
                    sources[i].volume = from;
                    sources[i].Play();
                }
            }

            var t = 0f;
            while (t < 1f)
            {
                for (var i = 0; i < count; i++)
                    sources[i].volume = Mathf.Lerp(from, to, t); 
                
                yield return null;
                t += Time.deltaTime * speed;
            }

            {
                for (var i = 0; i < count; i++)
                {
                    sources[i].volume = to;
                    if (to < 0.1f)
                        sources[i].Stop();
                }
            }
        }

        private IEnumerator ActionAfterDelay(float delay, Action action)
        {
            // WaitForSeconds counts scaled time, so a timeScale of 0 holds the action back.
            yield return new WaitForSeconds(delay);
            action();
        }

        private void SaveSoundSettings()
        {
            PlayerPrefs.SetInt(MusicOnKey, musicOn ? 1 : 0);
            PlayerPrefs.SetInt(SfxOnKey, sfxOn ? 1 : 0);
            // Writes the values now, not only when the application exits.
            PlayerPrefs.Save();
        }

        private void OnApplicationQuit()
        {
            SaveSoundSettings();
        }
    }
}
