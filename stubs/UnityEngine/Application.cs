// Stand-in for UnityEngine's Application and RuntimePlatform: an Android player with a data folder on this machine.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>The platform the player runs on.</summary>
    public enum RuntimePlatform
    {
        Android = 11
    }

    /// <summary>Platform, data folders, quitting and opening links.</summary>
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;

        /// <summary>The folder in PERSISTENT_DATA_PATH, else LocalApplicationData/RunnerGame; made if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RunnerGame");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The output's Assets folder (where Resources lives).</summary>
        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");

        public static bool isShowingSplashScreen => false;

        /// <summary>Sends OnApplicationQuit, saves PlayerPrefs and tells the host to stop.</summary>
        public static void Quit()
        {
            EngineHost.Quit();
        }

        /// <summary>Prints the address instead of opening a browser.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL " + url);
        }
    }
}
