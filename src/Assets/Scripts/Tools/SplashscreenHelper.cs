/*
 * Lowers the quality level on low-memory or old Android devices, waits out the splash screen for a
 * platform-specific time, then loads scene 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.Tools
{
    public class SplashscreenHelper : MonoBehaviour
    {
        [SerializeField]
        private float splashScreenLengthAndroid;

        [SerializeField]
        private float splashScreenLengthIOS;

        void Start()
        {
            // Low performance device.
            if (SystemInfo.systemMemorySize < 512 ||
                (Application.platform == RuntimePlatform.Android &&
                (SystemInfo.operatingSystem.Contains("OS 4") || SystemInfo.operatingSystem.Contains("OS 5"))))
            {
                // Index 1 in the project's quality level list.
                QualitySettings.SetQualityLevel(1);
            }

            StartCoroutine(WaitAndLoadNextScene());
        }

        private IEnumerator WaitAndLoadNextScene()
        {
            // Android waits a fixed time; other platforms first wait for Unity's splash to finish,
            // then wait their own length.
            if (Application.platform == RuntimePlatform.Android)
            {
                yield return new WaitForSeconds(splashScreenLengthAndroid);
            }
            else
            {
                while (Application.isShowingSplashScreen)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(splashScreenLengthIOS);
            }

            // Build index 1 in the build settings.
            SceneManager.LoadScene(1);
        }
    }
}
