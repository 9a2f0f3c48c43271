/*
 * Captures square screenshots of the game from a dedicated camera into a render texture, composes
 * a second shot with a GUI overlay, saves it as a PNG under the persistent data path and passes
 * that file to the native share sheet. Each new high in the collected-cube count for the run
 * updates the record label and renders the camera into the render texture after a short delay.
 * PrepareGuiScreenshot copies that frame into a RawImage on the screenshot canvas, renders again
 * with the canvas shown, keeps the result in currentScreenshot and writes it to disk. OnShareClick
 * shares the saved path and, while the bonus is armed, adds a coin bonus to the loaded player
 * data. Static helpers capture, convert, save and load images for other callers.
 */
using System.Collections;
using System.IO;
using System.Threading;
using Assets.Scripts.Core;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tools
{
    public class ScreenshotHelper : MonoBehaviour
    {
        private const string ScreenshotName = "Record.png";

        [SerializeField]
        private Camera screenshotCamera;

        [SerializeField]
        private RenderTexture screenshotTexture;

        [SerializeField]
        private RawImage screenshotImageAtCameraGui;

        [SerializeField]
        private RawImage fullScreenWithGui;

        [SerializeField]
        private NativeShare nativeShare;

        [SerializeField]
        private TMP_Text stackRecordText;

        [SerializeField]
        private GameObject screenshotGuiCanvas;

        [SerializeField]
        private GameObject shareCoinsBonusIcon;

        /// <summary>
        /// Highest collected-cube count seen since the last restart; lower counts take no new
        /// screenshot.
        /// </summary>
        private int maxCollectedCubesCount;
        /// <summary>
        /// Texture shown in fullScreenWithGui; it is destroyed before each replacement so repeated
        /// captures do not pile up textures.
        /// </summary>
        private Texture2D currentScreenshot;
        private int screenshotWidth;
        private int screenshotHeight;
        /// <summary>
        /// Whether the next share grants coins; CheckShareBonusButtonActivity recomputes it from
        /// the cooldown before the share screen is shown.
        /// </summary>
        private bool addShareBonus = true;
        /// <summary>
        /// Realtime second of the last bonus grant; starting at -60 makes the 20-second cooldown
        /// check pass from startup (-60 + 20 = -40, below any realtime value).
        /// </summary>
        private float bonusAddedAt = -60f;
        /// <summary>
        /// One cached yield instruction reused by every TakeScreenshot.
        /// </summary>
        private readonly WaitForSeconds delayBeforeScreenshot = new WaitForSeconds(0.2f);
        private PlayerData playerData;
        private string screenshotPath;

        private void Awake()
        {
            // CaptureScreenshot attaches the render texture only around its own single render, so
            // the camera starts detached.
            if (screenshotCamera.targetTexture != null)
            {
                screenshotCamera.targetTexture = null;
            }

            // The render texture size fixes the size passed to every capture.
            screenshotWidth = screenshotTexture.width;
            screenshotHeight = screenshotTexture.height;

            // Each subscription here is removed in OnDestroy.
            EventsManager.OnCollectedCubesAmountChanged += OnCollectedCubesAmountChanged;
            EventsManager.OnRestart += OnRestart;
            EventsManager.OnPlayerDataLoaded += OnPlayerDataLoaded;

            // Same path form that SaveImageToFile and LoadScreenshot build, so sharing can use a
            // file written in an earlier session before any new save.
            screenshotPath = string.Format("{0}/{1}", Application.persistentDataPath, ScreenshotName);
            // Shown only while TakeScreenshotWithGui renders the composed frame.
            screenshotGuiCanvas.SetActive(false);
        }

        private void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
        }

        private void OnDestroy()
        {
            EventsManager.OnCollectedCubesAmountChanged -= OnCollectedCubesAmountChanged;
            EventsManager.OnRestart -= OnRestart;
            EventsManager.OnPlayerDataLoaded -= OnPlayerDataLoaded;
        }

        public void OnShareClick()
        {
            // The flag is cleared first so repeated taps cannot start more bonus coroutines;
            // bonusAddedAt starts the 20-second cooldown.
            if (addShareBonus)
            {
                addShareBonus = false;
                StartCoroutine(AddBonusWithDelay());
                bonusAddedAt = Time.realtimeSinceStartup;
                shareCoinsBonusIcon.SetActive(false);
            }

            // The screenshot is shared whether or not a bonus was granted.
            nativeShare.ShareScreenshotWithText(SocialWrapper.GetAppStoreLink(), screenshotPath);
        }

        private IEnumerator AddBonusWithDelay()
        {
            // Coins are added half a second after the tap; this relies on OnPlayerDataLoaded
            // having stored the player data.
            yield return new WaitForSeconds(0.5f);
            playerData.coinsCollected += GameDataManager.shareScreenshotCoinsBonusAmount;
            EventsManager.RefreshCoinsCounter();
        }

        public void OnBestScoreClick()
        {
            // Does nothing until DailyPrize.firstPrizeReceived is set.
            if (!DailyPrize.firstPrizeReceived) { return; }

            CheckShareBonusButtonActivity();

            // LoadScreenshot returns null when no file exists, which leaves the image empty.
            if (currentScreenshot != null) Destroy(currentScreenshot);
            currentScreenshot = LoadScreenshot(ScreenshotName);
            fullScreenWithGui.texture = currentScreenshot;
        }

        public void PrepareGuiScreenshot()
        {
            CheckShareBonusButtonActivity();
            StartCoroutine(TakeScreenshotWithGui());
        }

        private void CheckShareBonusButtonActivity()
        {
            // Example: a bonus at realtime 100 keeps the icon hidden until realtime passes 120.
            addShareBonus = bonusAddedAt + 20f < Time.realtimeSinceStartup;
            shareCoinsBonusIcon.SetActive(addShareBonus);
        }

        private void OnRestart()
        {
            addShareBonus = true;
            maxCollectedCubesCount = 0;
        }

        private void OnCollectedCubesAmountChanged(int collectedCubes)
        {
            // Equal counts still pass, so reaching the same record again retakes the shot; with a
            // max of 5, a count of 5 captures and 4 is ignored.
            if (collectedCubes < maxCollectedCubesCount)
            {
                return;
            }

            maxCollectedCubesCount = collectedCubes;
            stackRecordText.text = string.Format("{0}x Stack", maxCollectedCubesCount);
            StartCoroutine(TakeScreenshot());
        }

        private IEnumerator TakeScreenshot()
        {
            yield return delayBeforeScreenshot;
            yield return CaptureScreenshot(screenshotCamera, screenshotTexture, screenshotWidth, screenshotHeight);
        }

        private IEnumerator TakeScreenshotWithGui()
        {
            // ReadPixels reads from RenderTexture.active, so the render texture is made active and
            // the previous one restored afterwards; this copies the last record frame into the
            // canvas's RawImage.
            var prevRenderTexture = RenderTexture.active;
            RenderTexture.active = screenshotTexture;

            var screenshotOfGame = new Texture2D(screenshotTexture.width, screenshotTexture.height, TextureFormat.RGB24, false);
            screenshotOfGame.ReadPixels(new Rect(0, 0, screenshotTexture.width, screenshotTexture.height), 0, 0);
            screenshotOfGame.Apply(false, false);
            screenshotImageAtCameraGui.texture = screenshotOfGame;
            RenderTexture.active = prevRenderTexture;

            // The canvas is shown for the second render, which overwrites screenshotTexture.
            screenshotGuiCanvas.SetActive(true);
            yield return CaptureScreenshot(screenshotCamera, screenshotTexture, screenshotWidth, screenshotHeight);

            // Reads the composed frame back the same way as the first pass.
            RenderTexture.active = screenshotTexture;
            if (currentScreenshot != null) Destroy(currentScreenshot);
            currentScreenshot = new Texture2D(screenshotTexture.width, screenshotTexture.height, TextureFormat.RGB24, false);
            currentScreenshot.ReadPixels(new Rect(0, 0, screenshotTexture.width, screenshotTexture.height), 0, 0);
            currentScreenshot.Apply(false, false);
            fullScreenWithGui.texture = currentScreenshot;
            RenderTexture.active = prevRenderTexture;
            screenshotGuiCanvas.SetActive(false);
            // The game frame is only needed for the render above.
            Destroy(screenshotOfGame);

            // The write happens on a worker thread, so the path is known at once but the file
            // appears about 100 ms later.
            screenshotPath = SaveImageToFile(currentScreenshot, ScreenshotName);
        }

        /// <summary>
        /// Sets a square aspect, renders the camera once into the given texture at end of frame,
        /// then detaches and disables it; callers yield on this to wait for the render.
        /// </summary>
        public static IEnumerator CaptureScreenshot(Camera screenshotCamera, RenderTexture renderTexture, int screenshotWidth, int screenshotHeight)
        {
            screenshotCamera.aspect = 1f;
            screenshotCamera.enabled = true;
            screenshotCamera.targetTexture = renderTexture;

            yield return new WaitForEndOfFrame();
            screenshotCamera.Render();

            screenshotCamera.targetTexture = null;
            screenshotCamera.enabled = false;
        }

        /// <summary>
        /// Returns a new RGB24 texture without mipmaps holding the render texture's pixels; the
        /// caller owns it and must destroy it.
        /// </summary>
        public static Texture2D ConvertRenderTextureToTexture2D(RenderTexture texture)
        {
            var prevRenderTexture = RenderTexture.active;
            RenderTexture.active = texture;

            var screenshotOfGame = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
            screenshotOfGame.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            screenshotOfGame.Apply(false, false);
            RenderTexture.active = prevRenderTexture;

            return screenshotOfGame;
        }

        /// <summary>
        /// Pixels come from RenderTexture.active at call time; the texture argument supplies only
        /// the size, so the caller must make it active first.
        /// </summary>
        public static string SaveImageToFile(RenderTexture texture, string screenshotName)
        {
            var tempScreenshot = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
            tempScreenshot.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
            tempScreenshot.Apply(false, false);

            var screenShotPath = string.Format("{0}/{1}", Application.persistentDataPath, screenshotName);
            // PNG encoding stays on the calling thread, since Unity texture calls run on the main
            // thread; only the file work moves to the worker.
            var imageBytes = tempScreenshot.EncodeToPNG();

            var writeThread = new Thread(() =>
            {
                Thread.Sleep(100);

                if (File.Exists(screenShotPath))
                {
                    File.Delete(screenShotPath);
                }

                File.WriteAllBytes(screenShotPath, imageBytes);
                Debug.LogFormat("Screenshot saved [ {0} ]", screenShotPath);
            });
            writeThread.Start();

            return screenShotPath;
        }

        /// <summary>
        /// Here any existing file is deleted synchronously before the thread starts; onComplete
        /// runs on the worker thread, not the main thread.
        /// </summary>
        public static string SaveImageToFile(Texture2D texture, string screenshotName, System.Action<string> onComplete = null)
        {
            var screenShotPath = string.Format("{0}/{1}", Application.persistentDataPath, screenshotName);
            var imageBytes = texture.EncodeToPNG();

            if (File.Exists(screenShotPath))
            {
                File.Delete(screenShotPath);
            }

            var writeThread = new Thread(() =>
            {
                Thread.Sleep(100);

                File.WriteAllBytes(screenShotPath, imageBytes);
                Debug.LogFormat("Screenshot saved [ {0} ]", screenShotPath);

                if (onComplete != null)
                {
                    onComplete(screenShotPath);
                }
            });
            writeThread.Start();

            return screenShotPath;
        }

        public static Texture2D LoadScreenshot(string screenshotName)
        {
            var screenShotPath = string.Format("{0}/{1}", Application.persistentDataPath, screenshotName);
            if (!File.Exists(screenShotPath))
            {
                Debug.LogError("Failed to find screenshot file");
                return null;
            }

            // LoadImage resizes the 0x0 texture to the image size; on decode failure the texture
            // is still returned after logging.
            var screenShot = new Texture2D(0, 0);
            if (!screenShot.LoadImage(File.ReadAllBytes(screenShotPath)))
            {
                Debug.LogError("Failed to read screenshot bytes to texture");
            }

            return screenShot;
        }
    }
}
