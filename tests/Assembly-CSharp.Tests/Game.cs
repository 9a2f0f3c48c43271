using System;
using System.IO;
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
        private static readonly string SaveFolder = InitSaveFolder();

        private static string InitSaveFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
            return folder;
        }

        /// <summary>
        /// A new launch on a clean save; prepare may write PlayerPrefs first (e.g. the tutorial
        /// played flag). Returns once the main menu (or the prize screen) is shown.
        /// </summary>
        public static void Launch(Action prepare = null, int seed = 1)
        {
            EngineHost.Reset();
            PlayerPrefs.DeleteAll();
            prepare?.Invoke();
            PlayerPrefs.Save();
            Relaunch(seed);
        }

        /// <summary>A new launch on the save the last one left.</summary>
        public static void Relaunch(int seed = 1)
        {
            // A new process starts with no handlers on the game's static events.
            foreach (var field in typeof(EventsManager).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            {
                if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(null, null);
                }
            }
            EngineHost.Reset();
            UnityEngine.Random.InitState(seed);
            Scenes.Register();
            SceneManager.LoadScene(0);
            Commands.Wait(3f);
        }

        /// <summary>A launch on a save whose tutorial and first prize are behind it.</summary>
        public static void LaunchPlayed(int seed = 1)
        {
            Launch(() =>
            {
                PlayerPrefs.SetInt("TutorialPlayedKey", 1);
                PlayerPrefs.SetInt("FirstPrizeReceived", 1);
                PlayerPrefs.SetString("PlayerData",
                    "{\"selectedSkin\":0,\"unlockedSkins\":[0],\"coinsCollected\":0,\"distanceRecord\":0," +
                    "\"LastPrizeOpenedDate\":\"" + DateTime.Now.ToString("G") + "\"}");
            }, seed);
        }

        public static string Run(string command)
        {
            return Commands.Run(command);
        }

        public static GuiState State
        {
            get { return Singleton<GuiController>.Instance.GetCurrentState(); }
        }

        public static T Field<T>(object target, string name)
        {
            var type = target.GetType();
            while (type != null)
            {
                var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static |
                    System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
                type = type.BaseType;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }
    }
}
