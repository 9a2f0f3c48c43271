/*
 * Shares a picture of the skin collection, which a dedicated camera renders into a render texture,
 * and grants a coin bonus for sharing. ShareProgressScreen calls CollectionChanged whenever its
 * window opens; that decides whether the bonus is offered and takes a first capture.
 * OnShareCollectionClick claims the bonus, captures again, saves a PNG and hands it to the native
 * share sheet. The bonus is offered again after a restart, a collection change, or 60 seconds
 * after the last claim.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Tools;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class ShareCollection : MonoBehaviour
    {
        [SerializeField] Camera shareCollectionCamera;
        [SerializeField] RenderTexture collectionScreenshotTexture;
        [SerializeField] GameObject coinBonusForShareIcon;
        [SerializeField] NativeShare nativeShare;

        int screenshotWidth;
        int screenshotHeight;
        PlayerData playerData;
		bool addShareBonus=true;
		/// <summary>
		/// Starts at -60 so the 60-second check passes from the start: -60 + 60 = 0, which is below
		/// the clock once any time has passed.
		/// </summary>
		float shareBonusAddedAt = -60f;

        void Awake()
        {
            if (shareCollectionCamera.targetTexture == null)
            {
                shareCollectionCamera.targetTexture = collectionScreenshotTexture;
            }

            EventsManager.OnPlayerDataLoaded += OnPlayerDataLoaded;
            EventsManager.OnRestart += OnRestart;


            // Read after targetTexture is assigned, so this is the render texture's size if the
            // camera had none.
            screenshotWidth = shareCollectionCamera.targetTexture.width;
            screenshotHeight = shareCollectionCamera.targetTexture.height;
        }

        void OnDestroy()
        {
            EventsManager.OnPlayerDataLoaded -= OnPlayerDataLoaded;
            EventsManager.OnRestart -= OnRestart;
        }

        void OnRestart()
        {
            addShareBonus = true;
        }

        private void OnPlayerDataLoaded(PlayerData playerData)
        {
            this.playerData = playerData;
        }


        /// <summary>
        /// Called from progrees window
        /// </summary>
        /// <param name="changed">did some new skin in progress</param>
        public void CollectionChanged(bool changed)
		{
			if (changed) {
				addShareBonus = true;
			} else {
				if (shareBonusAddedAt + 60f < Time.realtimeSinceStartup) {
					addShareBonus = true;
				} else {
					addShareBonus = false;
				}
			}



			coinBonusForShareIcon.SetActive (addShareBonus);

			//предварительно делаем скрин
            shareCollectionCamera.gameObject.SetActive(true); //активируем камеру для снятия скринв

            StartCoroutine(ScreenshotHelper.CaptureScreenshot(shareCollectionCamera, collectionScreenshotTexture, screenshotWidth, screenshotHeight));
        }


        public void OnShareCollectionClick()
        {
            // Claiming clears the flag and records the time, so one offer can't be taken twice.
            if (addShareBonus)
            {
                addShareBonus = false;
                StartCoroutine(AddBonusWithDelay());
				shareBonusAddedAt = Time.realtimeSinceStartup;
				coinBonusForShareIcon.SetActive (false);
            }

			StartCoroutine(TakeScreenshot());
        }

        /// <summary>
        /// Waits 0.5 s of scaled time, and needs playerData already set by OnPlayerDataLoaded.
        /// </summary>
        System.Collections.IEnumerator AddBonusWithDelay()
        {
            yield return new WaitForSeconds(0.5f);
            playerData.coinsCollected += GameDataManager.shareScreenshotCoinsBonusAmount;
            EventsManager.RefreshCoinsCounter();
        }


        /// <summary>
        /// Captures again, copies the render texture into a Texture2D, saves it as Collection.png,
        /// and shares that path with the app store link as text.
        /// </summary>
        System.Collections.IEnumerator TakeScreenshot()
        {
            //делаем скриншот
            yield return ScreenshotHelper.CaptureScreenshot(shareCollectionCamera, collectionScreenshotTexture, screenshotWidth, screenshotHeight);

            Texture2D screenshot = ScreenshotHelper.ConvertRenderTextureToTexture2D(collectionScreenshotTexture);

            //сохраняем картинку в файл
            string screenshotPath = ScreenshotHelper.SaveImageToFile(screenshot, "Collection.png");


            //шарим
            nativeShare.ShareScreenshotWithText(SocialWrapper.GetAppStoreLink(), screenshotPath);
        }
    }
}
