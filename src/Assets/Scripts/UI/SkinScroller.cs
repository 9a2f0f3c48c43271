/*
 * Runs the skin shop carousel. It keeps an index into the shop item list, slides the matching
 * SkinElement in from one side while the current one slides out, and swaps between a play button
 * for owned skins and a buy button with the cost for locked ones. Loading player data sets the
 * starting skin and index. SkinSwipeDetector and the arrow buttons call the scroll methods, and
 * Update advances every element's slide and spins the question icons. Buying deducts coins and
 * saves at once, but the reveal waits until the screen flash reports its fade through
 * OnTransitionFaded.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using TMPro;
using UnityEngine;


namespace Assets.Scripts.UI
{
    public class SkinScroller : MonoBehaviour, IScrollable
    {
        [SerializeField] private SkinSwipeDetector skinSwipeDetector;

        [SerializeField] private SkinElement[] skinElements;
        /// <summary>
        /// Count of elements that Update steps through. It is assigned inside
        /// FindSkinElementByType, so Update steps elements only after a lookup has run.
        /// </summary>
        private int skinElementsCount;
        [SerializeField] private GameObject scrollNextButton;
        [SerializeField] private GameObject scrollPrevButton;

        [SerializeField] private SkinsShopContainer skinsShopContainer;

        [SerializeField, Space (10)] private GameObject playButton;
        private Animator playButtonAnimator;
        [SerializeField] private GameObject buySkinButton;
        private Animator buySkinButtonAnimator;
        [SerializeField] private TMP_Text buySkinCostLabel;

        [SerializeField, Space (10)] private Transform leftFromCameraPoint;
        [SerializeField] private Transform rightFromCameraPoint;
        [SerializeField] private Transform centralCameraPoint;
        [SerializeField] private ParticleSystem[] onBuyParticles;
        private SkinElement currentSkinElement;
        private SkinShopData currentSkinShopData;
        /// <summary>
        /// Records which of the two buttons is visible, so click feedback animates the right one.
        /// </summary>
        private bool playButtonShown = true;

        [SerializeField, Space (10)] AnimationCurve scrollCurve;
        [SerializeField] float scrollSpeed;

        GuiController guiController;
        private int currentItemIndex;
        private PlayerData playerData;
        readonly Vector3 vectorUp = new Vector3 (0, 1, 0);

        int buySkinClick;
        int errorClick;
        int playButtonAnimationIndex;
        /// <summary>
        /// Delay before an unlocked skin is applied, which leaves time for the scroll animation.
        /// </summary>
        WaitForSeconds delay = new WaitForSeconds (0.5f);

        void Awake ()
        {
            buySkinClick = SoundManager.ClipNameToId ("Buy");
            errorClick = SoundManager.ClipNameToId ("Error");

            EventsManager.OnPlayerDataLoaded += OnPlayerDataLoaded;
            EventsManager.OnStartGame += OnStartGame;
            guiController = Singleton<GuiController>.Instance;
            
            playButtonAnimator = playButton.GetComponent<Animator> ();
            buySkinButtonAnimator = buySkinButton.GetComponent<Animator> ();
            playButtonAnimationIndex = Animator.StringToHash ("PlayButtonAnim");
            
            // The swipe detector reports back to this object through IScrollable.
            skinSwipeDetector.Init (this);
            
            InitSkinElements ();
            
            // The icon count is cached once here, and Update rotates only that many icons.
            questionIconsCount = questionIcons.Count;
        }

        void OnDestroy ()
        {
            EventsManager.OnPlayerDataLoaded -= OnPlayerDataLoaded;
            EventsManager.OnStartGame      -= OnStartGame;
        }

        private void OnPlayerDataLoaded (PlayerData playerData)
        {
            this.playerData = playerData;
            currentSkinElement = FindSkinElementByType (playerData.selectedSkin);
            
            currentSkinElement.SetToCenter ();
            
            // -1 means the skin was not found; it stays -1, with an error logged, if the selected
            // skin has no shop item.
            currentItemIndex = -1;
            for (int i = 0; i < skinsShopContainer.skinShopItems.Count; ++i) {
                if (skinsShopContainer.skinShopItems [i].skinType == playerData.selectedSkin) {
                    currentItemIndex = i;
                    break;
                }
            }
            
            if (currentItemIndex == -1) {
                Debug.LogErrorFormat ("{0} missing in shop container", playerData.selectedSkin);
                
            }
            
            // A step of zero only refreshes the arrow buttons for the index found above.
            ChangeCurrentItemIndex (0);
        }

        public Transform GetSelectedSkin ()
        {
            return currentSkinElement.transform;
        }

        void Update ()
        {
            // Slides advance in curve units scaled by scrollSpeed; with scrollSpeed 2, a slide
            // lasts about half a second.
            float deltaTime = Time.deltaTime * scrollSpeed;
			
            for (int i = 0; i < skinElementsCount; i++) {
                skinElements [i].ScrollUpdate (deltaTime);
            }
            
            // Question icons spin at 200 degrees per second about their local up axis.
            float rotateDeltaTime = Time.deltaTime * 200;
            
            for (int i = 0; i < questionIconsCount; i++) {
                questionIcons [i].Rotate (vectorUp, rotateDeltaTime);
            }
			
        }

        public void OnScrollClick ()
        {
            if (playButtonShown) {
                // Restarts the visible button's animation from its beginning as tap feedback.
                playButtonAnimator.Play (playButtonAnimationIndex, 0, 0);
            } else {
                buySkinButtonAnimator.Play (playButtonAnimationIndex, 0, 0);
            }
        }

        public void OnScrollNext ()
        {
            // Swipes do nothing while the arrow is hidden, which is what stops scrolling past the
            // last item.
            if (!scrollNextButton.activeInHierarchy) {
                return;
            }
            
            // The index moves first so that the lookup below reads the new item.
            ChangeCurrentItemIndex (1);

            SkinShopData nextSkinShopData = skinsShopContainer.skinShopItems [currentItemIndex];
            SkinElement nextSkinElement = FindSkinElementByType (nextSkinShopData.skinType);
            
            nextSkinElement.Move (ScrollSkinElementDirection.FromRightToCenter);
            // The outgoing element must start its move before SetCurrentSkin replaces
            // currentSkinElement.
            currentSkinElement.Move (ScrollSkinElementDirection.FromCenterToLeft);

            SetCurrentSkin (nextSkinElement, nextSkinShopData);
        }

        public void OnScrollPrevious ()
        {
            if (!scrollPrevButton.activeInHierarchy) {
                return;
            }
            
            ChangeCurrentItemIndex (-1);
            
            SkinShopData prevSkinShopData = skinsShopContainer.skinShopItems [currentItemIndex];
            SkinElement prevSkinElement = FindSkinElementByType (prevSkinShopData.skinType);
            
            prevSkinElement.Move (ScrollSkinElementDirection.FromLeftToCenter);
            currentSkinElement.Move (ScrollSkinElementDirection.FromCenterToRight);
            
            SetCurrentSkin (prevSkinElement, prevSkinShopData);
        }

        private void ChangeCurrentItemIndex (int additionalValue)
        {
            currentItemIndex += additionalValue;

            // With three items, index 2 hides the next arrow, index 0 hides the previous arrow,
            // and index 1 shows both.
            if (currentItemIndex + 1 >= skinsShopContainer.skinShopItems.Count) {
                scrollNextButton.SetActive (false);
            } else if (!scrollNextButton.activeInHierarchy) {
                scrollNextButton.SetActive (true);
            }

            if (currentItemIndex - 1 < 0) {
                scrollPrevButton.SetActive (false);
            } else if (!scrollPrevButton.activeInHierarchy) {
                scrollPrevButton.SetActive (true);
            }
        }

        private void SetCurrentSkin (SkinElement newSkin, SkinShopData newSkinShopData)
        {
            currentSkinElement = newSkin;
            currentSkinShopData = newSkinShopData;
            
            // A locked skin shows its price and raises SkinSelected instead of being applied.
            if (currentSkinElement.locked) {
                buySkinCostLabel.text = currentSkinShopData.cost.ToString ();
                EventsManager.SkinSelected (newSkin.skinType);
                ShowPlayButton (false);
                return;
            }
            
            // Here we're setting the skin that its selected, we delay it so the animation can be played before the skin changes
            if (delayedBackgroundChange != null) {
                // Cancels any pending apply, so fast scrolling over owned skins applies only the
                // last one reached.
                StopCoroutine (delayedBackgroundChange);
            }
            
            delayedBackgroundChange = StartCoroutine (DelayedEvent (() =>
            {
                EventsManager.SkinApplied (newSkin.skinType);
            }));
            
            ShowPlayButton (true);
        }
        
        private Coroutine delayedBackgroundChange;

        IEnumerator DelayedEvent (System.Action delayedEvent)
        {
            // Waits 0.5 seconds, then invokes the action.
            yield return delay;
            delayedEvent.Invoke ();
        }

        private void ShowPlayButton (bool showPlayButton)
        {
            playButtonShown = showPlayButton;
            buySkinButton.SetActive (!showPlayButton);
            playButton.SetActive (showPlayButton);

            if (playButtonShown) {
                // Normalized time 1 starts the newly shown button's animation at its end, in its
                // final pose.
                playButtonAnimator.Play (playButtonAnimationIndex, 0, 1);
            } else {
                buySkinButtonAnimator.Play (playButtonAnimationIndex, 0, 1);
            }
        }

        public void OnBuySkinClick ()
        {
            // Without enough coins, an error sound plays and the store opens instead.
            if (playerData.coinsCollected < currentSkinShopData.cost) {
                SoundManager.Play (errorClick);
                guiController.OnStoreClick ();
                return;
            }
            
            //save purchase skin in player data
            playerData.coinsCollected -= currentSkinShopData.cost;
            playerData.unlockedSkins.Add (currentSkinShopData.skinType);
            
            EventsManager.SkinApplied (currentSkinShopData.skinType);
            GameDataManager.SavePlayerData ();
            
            // OnSkinBuy runs when the flash transition reports its fade, so the reveal waits until
            // then.
            EventsManager.OnTransitionFaded += OnSkinBuy;
            guiController.FlashScreen ();
        }

        private void OnSkinBuy ()
        {
            // Unsubscribes first, so each purchase handles only one fade event.
            EventsManager.OnTransitionFaded -= OnSkinBuy;

            SoundManager.Play (buySkinClick);
            SoundManager.Play (Singleton<SkinsPool>.Instance.GetOnCollectedSound ());
            currentSkinElement.Unlock ();
            
            EventsManager.RefreshCoinsCounter ();
            ShowPlayButton (true);
            
            for (int i = 0; i < onBuyParticles.Length; i++) {
                // Each buy particle system bursts 20 particles.
                onBuyParticles [i].Emit (20);
            }
        }

        void OnStartGame ()
        {
            for (int i = 0; i < onBuyParticles.Length; i++) {
                // Clears any leftover purchase particles when a game starts.
                onBuyParticles [i].Clear ();
            }
        }
        
        private SkinElement FindSkinElementByType (SkinType skinType)
        {
            // Also refreshes skinElementsCount for Update. The search runs from the end, so with
            // duplicate types the last matching element wins; with no match, it logs an error and
            // returns element 0.
            skinElementsCount = skinElements.Length;
            for (int i = skinElementsCount - 1; i >= 0; --i) {
                if (skinElements [i].skinType == skinType) {
                    return skinElements [i];		
                }
            }
            
            Debug.LogErrorFormat ("Failed to find skin element : {0}", skinType.ToString ());
            return skinElements [0];
        }

        public void ConfigNewSkins ()
        {
            SkinsContainer skinsContainer = Singleton<SkinsPool>.Instance.skinsContainer;

            // Rebuilds the icon list from the children of each element's "unlockedSkinHidden"
            // object.
            questionIcons = new List<Transform> ();
            
            for (int i = skinElements.Length - 1; i >= 0; --i) {
                SkinElement skinElement = skinElements [i];
                SkinGroup skinGroup = skinsContainer.FindByType (skinElement.skinType);
                
                SkinShopData skinShopData = skinsShopContainer.FindByType (skinElement.skinType);
                // Passes the shop item's name for this skin type to the element.
                skinElement.ConfigChild_EditorMethod (skinGroup, skinShopData.name);
                
                Transform questionIconsGroup = skinElement.transform.FindChild ("unlockedSkinHidden");
                
                foreach (Transform child in questionIconsGroup) {
                    questionIcons.Add (child);
                }
            }
        }

        private void InitSkinElements ()
        {
            ThemesPool themesPool = Singleton<ThemesPool>.Instance;
            SkinsContainer skinsContainer = Singleton<SkinsPool>.Instance.skinsContainer;
            for (int i = skinElements.Length - 1; i >= 0; --i) {
                SkinElement skinElement = skinElements [i];
                SkinGroup skinGroup = skinsContainer.FindByType (skinElement.skinType);
                // Each element's locked model is textured with the stage its skin group starts on.
                StageDataWithMesh stageData = themesPool.GetStageData (skinGroup.skinStartStage);
                skinElement.ResetTextures (stageData);
                skinElement.InitElement (leftFromCameraPoint, rightFromCameraPoint, centralCameraPoint, scrollCurve);
            }
        }

        [SerializeField] List<Transform> questionIcons;
        private int questionIconsCount;
    }
}
