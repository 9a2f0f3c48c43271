using System;
using System.IO;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Player;
using Assets.Scripts.Tools;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Assets.Scripts.Tests
{
    /// <summary>
    /// Starts the game as the start does: the splash, then scene 1, on a save of the test's own
    /// folder, with a fixed random seed.
    /// </summary>
    public static class Game
    {
        /// <summary>Sets the save folder, one per test process, before the first launch.</summary>
        static Game()
        {
            var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        }

        /// <summary>
        /// A new launch on a clean save; prepare may write PlayerPrefs first (e.g. the tutorial
        /// played flag). Returns once the main menu (or the prize screen) is shown.
        /// </summary>
        public static void Launch(Action prepare = null, int seed = 1)
        {
            Unload();
            PlayerPrefs.DeleteAll();
            prepare?.Invoke();
            PlayerPrefs.Save();
            Relaunch(seed);
        }

        /// <summary>A new launch on the save the last one left.</summary>
        public static void Relaunch(int seed = 1)
        {
            Unload();
            EngineHost.Reset();
            ClearProcessState();
            UnityEngine.Random.InitState(seed);
            Scenes.Register();
            SceneManager.LoadScene(0);
            Commands.Wait(3f);
        }

        /// <summary>
        /// Ends the last launch as a new process would: its scene unloaded with OnDisable (which
        /// takes the game's handlers off the static events).
        /// </summary>
        private static void Unload()
        {
            SceneManager.Register(-1, () => { });
            SceneManager.LoadScene(-1);
        }

        /// <summary>
        /// A launch on a save whose tutorial (and, unless firstPrize is 0, first prize) is behind it,
        /// holding these coins, record and skins, its last prize taken at prizeDate (default now).
        /// </summary>
        public static void LaunchPlayed(int coins = 0, float record = 0, string owned = "0", int selected = 0,
            string prizeDate = null, int firstPrize = 1, int seed = 1)
        {
            Launch(() =>
            {
                PlayerPrefs.SetInt("TutorialPlayedKey", 1);
                PlayerPrefs.SetInt("FirstPrizeReceived", firstPrize);
                PlayerPrefs.SetString("PlayerData", "{\"selectedSkin\":" + selected + ",\"unlockedSkins\":[" + owned +
                    "],\"coinsCollected\":" + coins + ",\"distanceRecord\":" +
                    record.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                    ",\"LastPrizeOpenedDate\":\"" + (prizeDate ?? DateTime.Now.ToString("G")) + "\"}");
            }, seed);
        }

        /// <summary>
        /// What a new process starts without: EngineHost.Reset sends no OnDisable/OnDestroy, so the
        /// old scene's handlers would stay on EventsManager's static events; and the game's statics.
        /// </summary>
        private static void ClearProcessState()
        {
            foreach (var field in typeof(EventsManager).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(null, null);
                }
            }
            GameController.move = false;
            GameController.testAchievementsMode = false;
            GuiController.paused = false;
            GameoverScreen.reviveUsed = false;
            ChunkGenerator.chunkGenerationInProgress = false;
            PlayerTowerController.invincible = false;
            PlayerTowerController.moveUpOnRevive = false;
            PlayerMapLinker.needNewChunkFast = false;
            Fields.Find(typeof(Assets.Scripts.Themes.StageMeshData), "prevMeshWasDifficult").SetValue(null, false);
            // The data assets' prefabs outlive a launch, but a new process starts with empty pools.
            foreach (var pool in typeof(ObjectPool).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            {
                pool.FieldType.GetMethod("Clear").Invoke(pool.GetValue(null), null);
            }
        }

        public static string Run(string command)
        {
            return Commands.Run(command);
        }

        /// <summary>Leaves the run as a player does: Pause, then Home, and the way back to the menu.</summary>
        public static void LeaveRun()
        {
            Run("click Pause");
            Run("click Home");
            Run("wait 2");
        }

        /// <summary>What the game and the stand-ins print while action runs.</summary>
        public static string Printed(Action action)
        {
            TextWriter console = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            action();
            Console.SetOut(console);
            return text.ToString();
        }

        public static GuiState State
        {
            get { return Singleton<GuiController>.Instance.GetCurrentState(); }
        }
    }
}
