// The game scene's GUI: the screens GuiController switches, their labels and their buttons.
using System.Collections.Generic;
using Assets.Scripts.Player;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The GUI part of the game scene. Screens are named "...Screen"; buttons are named after what
/// they do and call the handlers the real scene's buttons call.
/// </summary>
internal sealed partial class GameScene
{
    /// <summary>
    /// Created in BuildGui before any builder runs, because every builder binds button handlers to
    /// this instance; binding a handler on a null instance fails while the button is being made.
    /// </summary>
    private GuiController guiController;
    private CoinsCounter coinsCounter;
    private StoreScreen storeScreen;
    private GameoverScreen gameoverScreen;
    private ShareProgressScreen shareProgressScreen;
    /// <summary>
    /// Left null until BuildGameplay, BuildGameover and BuildShareProgress fill these three;
    /// BuildGui hands them to guiController only after those builders have run.
    /// </summary>
    private BulletTimeButton bulletTimeButton;
    /// <summary>
    /// Both this and coinIcon are filled by BuildCoinsCounter, and each reference is shared: the
    /// same label goes to coinsCounter and to dailyPrize.
    /// </summary>
    private TMP_Text coinsLabel;
    private Transform coinIcon;
    /// <summary>
    /// Collects the "ShareIcon" image made inside each share button; the start menu, the share
    /// record screen and the share progress screen each add one, so it ends with three entries.
    /// </summary>
    private readonly List<Image> shareIcons = new List<Image>();
    /// <summary>
    /// Gets the "RecordDistance" label from BuildShareRecord and the "ScreenshotDistance" label
    /// from BuildScreenshotCanvas, two in all, for levelMover.
    /// </summary>
    private readonly List<TMP_Text> bestDistanceLabels = new List<TMP_Text>();

    /// <summary>Builds the GUI root "GUI" and every screen under it, in wake order.</summary>
    public void BuildGui()
    {
        // With a null parent the root sits at the top of the hierarchy, and it is left active, so
        // components on it run even while every screen under it is hidden.
        GameObject gui = Make.Ui("GUI", null);
        // These three components must exist before the Build calls below, because those calls bind
        // handlers to them and set fields on them; StoreScreen sits here rather than on its screen
        // for the reason given in BuildStore.
        guiController = gui.AddComponent<GuiController>();
        coinsCounter = gui.AddComponent<CoinsCounter>();
        storeScreen = gui.AddComponent<StoreScreen>();
        Transform root = gui.transform;

        GameObject guiParticlesObject = Make.Obj("GuiParticles", root);
        GuiParticles guiParticles = guiParticlesObject.AddComponent<GuiParticles>();
        Camera guiCamera = Make.Obj("GuiCamera", root).AddComponent<Camera>();
        // The field is given a one-element ParticleSystem array holding a child named
        // "ClickParticles" under the particles object.
        Fields.Set(guiParticles, "particles", new[] { Make.Particles(guiParticlesObject.transform, "ClickParticles") });
        Fields.Set(guiParticles, "guiCamera", guiCamera);

        // The builders add children in this order, and in uGUI a later sibling draws over an
        // earlier one, so the coins counter sits above every screen and the fade made afterwards
        // sits above all of it.
        BuildGameplay(root);
        BuildStartMenu(root);
        BuildGameover(root);
        BuildPause(root);
        BuildStore(root);
        BuildSettings(root);
        BuildDailyPrizeScreen(root);
        BuildNotification(root);
        BuildShareRecord(root);
        BuildShareProgress(root);
        BuildTutorialScreen(root);
        BuildScreenshotCanvas(root);
        BuildCoinsCounter(root);

        // The fade covers everything; it starts opaque and GuiController fades it out.
        Image fade = Make.Image(root, "TransitionFade");
        fade.color = Color.black;
        // Every field set through Fields.Set is found by its exact name on the type or a base
        // type, and Find throws MissingFieldException when no field has that name, so each string
        // here must keep the spelling of the declared field.
        Fields.Set(guiController, "transitionFade", fade);
        Fields.Set(guiController, "fadeCurve", Make.Linear());
        // SetValue needs the boxed value to fit the field's type, so a float field takes 2f; a
        // plain 2 would box as an int and be rejected with an ArgumentException.
        Fields.Set(guiController, "transitionFadeSpeed", 2f);
        // These three are read here, after the builders, because each holds null until its own
        // Build method has assigned it.
        Fields.Set(guiController, "gameoverScreen", gameoverScreen);
        Fields.Set(guiController, "bulletTimeButton", bulletTimeButton);
        Fields.Set(guiController, "shareProgressScreen", shareProgressScreen);
        // ToArray copies the list as it stands now, after all three share buttons are built; an
        // icon added to the list later would not reach guiController.
        Fields.Set(guiController, "shareIcons", shareIcons.ToArray());
        Fields.Set(guiController, "androidShareIcon", Make.Sprite("ShareAndroid"));
        // Receives the two distance labels collected by BuildShareRecord and
        // BuildScreenshotCanvas.
        Fields.Set(levelMover, "bestDistanceScoreScreenshot", bestDistanceLabels.ToArray());
    }

    /// <summary>Fields that point from world objects into the GUI, set once both exist.</summary>
    public void Wire()
    {
        // gameoverScreen is null until BuildGui has run, and Fields.Set would then store that
        // null, so Wire has to be called after BuildGui.
        Fields.Set(gameController, "gameoverScreen", gameoverScreen);
        Fields.Set(gameController, "screenshotHelper", screenshotHelper);
        gameDataManager.skinsContainer = DataAssets.Skins;
    }

    /// <summary>
    /// "GameplayScreen": the "Pause" button, the distance counter, the until-record counter, the
    /// invincibility countdown, the slow-motion overlay, the shovel user, the drag area
    /// "GameplayInput", the tutorial description (button "TutorialDescription") and arrows, and
    /// the hidden "CheatButtons".
    /// </summary>
    private void BuildGameplay(Transform root)
    {
        // Made inactive, so components added under it wait for Unity's Awake until the screen is
        // first switched on; only the start menu, the screenshot canvas and the coins counter
        // begin active.
        GameObject screen = Make.Ui("GameplayScreen", root, false);
        Transform s = screen.transform;
        Fields.Set(guiController, "gameplay", screen);

        // The drag area is first so the buttons drawn after it sit above it.
        GameObject input = Make.Ui("GameplayInput", s);
        // The Image gives the empty area a graphic, which uGUI's raycaster needs before the area
        // can receive pointer events.
        input.AddComponent<Image>();
        input.AddComponent<PlayerInputListener>();

        CommonButton pause = Make.Button(s, "Pause", guiController.OnPauseClick);
        // The enum value goes in unchanged through reflection, so the field's declared type must
        // be CommonButton.ButtonType.
        Fields.Set(pause, "buttonType", CommonButton.ButtonType.pause);

        GameObject distance = Make.Ui("Distance", s);
        Fields.Set(levelMover, "distancePassedLabel", Make.Label(distance.transform, "DistanceValue"));

        GameObject untilRecord = Make.Ui("UntilNewRecord", s);
        UntilNewRecordCounter counter = untilRecord.AddComponent<UntilNewRecordCounter>();
        Fields.Set(counter, "canvasGroup", untilRecord.AddComponent<CanvasGroup>());
        // The cast holds because Make.Ui creates every object with a RectTransform; an object made
        // with Make.Obj would make this cast throw.
        Fields.Set(counter, "arrowRoot", (RectTransform)Make.Ui("Arrow", untilRecord.transform).transform);
        Fields.Set(counter, "untilNextRecordLabel", Make.Label(untilRecord.transform, "UntilNewRecordValue"));
        Fields.Set(levelMover, "untilNewRecordCounter", counter);

        // The field name is used exactly as spelled, because Fields.Find matches the string
        // character for character.
        Fields.Set(playerTower, "invicibilityLeftLabel", Make.Label(s, "InvincibilityLeft"));

        GameObject bulletTime = Make.Ui("BulletTime", s);
        bulletTimeButton = bulletTime.AddComponent<BulletTimeButton>();
        Image effect = Make.Image(bulletTime.transform, "BulletTimeEffect");
        // A translucent tint drawn over the gameplay area as the effect image.
        effect.color = new Color(0.5f, 0.7f, 1f, 0.3f);
        Fields.Set(bulletTimeButton, "bulletTimeParticles", new[] { Make.Particles(bulletTime.transform, "BulletTimeParticles") });
        Fields.Set(bulletTimeButton, "bulletTimeEffect", effect);
        // Alpha 0 makes this colour fully transparent.
        Fields.Set(bulletTimeButton, "normalColor", new Color(1f, 1f, 1f, 0f));
        // Make.Curve reads the floats in pairs, so these four values become two keyframes, at time
        // 0.3 with value 0 and at time 1 with value 1.
        Fields.Set(bulletTimeButton, "timeScaleToColor", Make.Curve(0.3f, 0f, 1f, 1f));

        ShovelBonusButton shovel = Make.Ui("ShovelBonus", s).AddComponent<ShovelBonusButton>();
        Fields.Set(shovel, "buryPitSignPrefab", Prefabs.BuryPitSign);

        // The description root starts hidden, and the button and label made under it inherit that.
        GameObject descriptionRoot = Make.Ui("TutorialDescriptionRoot", s, false);
        CommonButton description = Make.Button(descriptionRoot.transform, "TutorialDescription", tutorialController.OnTutorialDescriptionClick);
        Fields.Set(tutorialController, "tutorialDescriptionRoot", descriptionRoot);
        Fields.Set(tutorialController, "tutorualDescription", Make.Label(descriptionRoot.transform, "TutorialDescriptionText"));
        // GetComponent finds an Image because Make.Button adds one before the CommonButton.
        Fields.Set(tutorialController, "tutorialDescriptionTrigger", description.GetComponent<Image>());
        Fields.Set(tutorialController, "arrows", Make.Ui("TutorialArrows", s));

        GameObject cheats = Make.Ui("CheatButtons", s, false);
        CommonToggle invincibility = Make.Toggle(cheats.transform, "Invincibility");
        // Make.Toggle gives onClick a fresh BoolEvent just before it returns, so this listener is
        // the only one on it.
        invincibility.onClick.AddListener(playerTower.OnEnableInvincibility);
        Fields.Set(gameController, "cheatButtons", cheats);
    }

    /// <summary>
    /// "StartMenuScreen" (shown at start, with the skin scroller): "Play", "BuySkin" (with its
    /// cost), "NextSkin", "PreviousSkin", the swipe area "SkinSwipe", "Store", "Settings",
    /// "Tutorial" (the pages), "StartTutorial" (the tutorial run), "ShareProgress", "BestScore"
    /// (best distance), "Leaderboard", "Achievements", "Gift" (with the prize timer), the game
    /// name and the last run's distance.
    /// </summary>
    private void BuildStartMenu(Transform root)
    {
        // The only screen built active, so it is what shows once the fade clears.
        GameObject screen = Make.Ui("StartMenuScreen", root);
        Transform s = screen.transform;
        Fields.Set(guiController, "startMenu", screen);
        // skinScroller must already be assigned here; reading .gameObject on a null reference
        // throws.
        Fields.Set(guiController, "skinScroller", skinScroller.gameObject);

        GameObject swipe = Make.Ui("SkinSwipe", s);
        swipe.AddComponent<Image>();
        SkinSwipeDetector swipeDetector = swipe.AddComponent<SkinSwipeDetector>();
        Fields.Set(swipeDetector, "swipeThreshold", 0.3f);

        CommonButton play = Make.Button(s, "Play", gameController.OnStartGameClick);
        play.gameObject.AddComponent<Animator>();
        CommonButton buySkin = Make.Button(s, "BuySkin", skinScroller.OnBuySkinClick);
        Fields.Set(buySkin, "buttonType", CommonButton.ButtonType.buySkin);
        buySkin.gameObject.AddComponent<Animator>();
        TMP_Text buySkinCost = Make.Label(buySkin.transform, "BuySkinCost");
        // Hidden after its cost label is made, so the label is hidden with it.
        buySkin.gameObject.SetActive(false);
        CommonButton next = Make.Button(s, "NextSkin", skinScroller.OnScrollNext);
        CommonButton previous = Make.Button(s, "PreviousSkin", skinScroller.OnScrollPrevious);

        Fields.Set(skinScroller, "skinSwipeDetector", swipeDetector);
        Fields.Set(skinScroller, "scrollNextButton", next.gameObject);
        Fields.Set(skinScroller, "scrollPrevButton", previous.gameObject);
        Fields.Set(skinScroller, "playButton", play.gameObject);
        Fields.Set(skinScroller, "buySkinButton", buySkin.gameObject);
        Fields.Set(skinScroller, "buySkinCostLabel", buySkinCost);

        Make.Button(s, "Store", guiController.OnStoreClick);
        Make.Button(s, "Settings", guiController.OnSettingsClick);
        Make.Button(s, "Tutorial", guiController.OnTutorialClick);
        Make.Button(s, "StartTutorial", gameController.OnStartTutorialClick);
        CommonButton shareProgress = Make.Button(s, "ShareProgress", guiController.OnShareProgressClick);
        shareIcons.Add(Make.Image(shareProgress.transform, "ShareIcon"));

        // Two handlers in this order: screenshotHelper's runs first and guiController's second,
        // because UnityEvent calls its listeners in the order they were added.
        CommonButton bestScore = Make.Button(s, "BestScore", screenshotHelper.OnBestScoreClick, guiController.OnBestScoreClick);
        Fields.Set(levelMover, "bestScoreMainMenu", Make.Label(bestScore.transform, "BestScoreValue"));
        Make.Button(s, "Leaderboard", socialWrapper.ShowLeaderBoard);
        Make.Button(s, "Achievements", socialWrapper.ShowAchievements);

        CommonButton gift = Make.Button(s, "Gift", dailyPrize.ShowPrize);
        GameObject timerObject = Make.Ui("GiftTimer", gift.transform);
        UntilNewPrizeTimer timer = timerObject.AddComponent<UntilNewPrizeTimer>();
        Fields.Set(timer, "timeToPrizeLeft", Make.Label(timerObject.transform, "GiftTimerValue"));
        Fields.Set(dailyPrize, "untilNewPrizeTimer", timer);

        // The field takes a GameObject, so the label's gameObject is passed rather than the
        // TMP_Text; "Title" is the label's starting text.
        Fields.Set(levelMover, "gameName", Make.Label(s, "GameName", "Title").gameObject);
        GameObject lastRun = Make.Ui("LastRun", s, false);
        Fields.Set(levelMover, "lastRunScore", Make.Label(lastRun.transform, "LastRunValue"));
    }

    /// <summary>
    /// "GameoverScreen" (GameoverScreen): "ReviveGold" (with its cost), "ReviveVideo", the
    /// countdown and "Home".
    /// </summary>
    private void BuildGameover(Transform root)
    {
        GameObject screen = Make.Ui("GameoverScreen", root, false);
        Transform s = screen.transform;
        // The component is created before the buttons below, because their handlers bind to it; it
        // sits on an inactive object, so its Awake waits until the screen is shown.
        gameoverScreen = screen.AddComponent<GameoverScreen>();
        Fields.Set(guiController, "gameover", screen);

        CommonButton gold = Make.Button(s, "ReviveGold", gameoverScreen.OnReviveForGoldClick);
        ((RectTransform)gold.transform).anchoredPosition = new Vector2(-200, 0);
        CommonButton video = Make.Button(s, "ReviveVideo", gameoverScreen.OnReviveForCommercialClick);
        ((RectTransform)video.transform).anchoredPosition = new Vector2(200, 0);
        Make.Button(s, "Home", gameoverScreen.OnHomeClick);

        Fields.Set(gameoverScreen, "reviveForGoldButton", gold.gameObject);
        Fields.Set(gameoverScreen, "reviveForGoldValueLabel", Make.Label(gold.transform, "ReviveGoldCost"));
        Fields.Set(gameoverScreen, "reviveForCommercial", video.gameObject);
        Fields.Set(gameoverScreen, "reviveStartCountdown", Make.Label(s, "ReviveCountdown"));
        // A float literal, because SetValue rejects a boxed int for a float field.
        Fields.Set(gameoverScreen, "gameOverCountdown", 5f);
    }

    /// <summary>
    /// "PauseScreen": the pop-up "PausePopUp" with "Unpause", "Home" and the toggles
    /// "MusicPause" / "SoundPause"; the 3-2-1 countdown label.
    /// </summary>
    private void BuildPause(Transform root)
    {
        GameObject screen = Make.Ui("PauseScreen", root, false);
        Transform s = screen.transform;
        Fields.Set(guiController, "pauseMenu", screen);

        GameObject popUp = Make.Ui("PausePopUp", s);
        Make.Button(popUp.transform, "Unpause", guiController.OnUnpauseClick);
        Make.Button(popUp.transform, "Home", guiController.OnHomeClick);
        // The pause pop-up has its own pair of toggles; BuildSettings makes a second pair under
        // different field names.
        Fields.Set(sound, "musicToggle_pause", Make.Toggle(popUp.transform, "MusicPause"));
        Fields.Set(sound, "soundToggle_pause", Make.Toggle(popUp.transform, "SoundPause"));

        Fields.Set(guiController, "pausePopUp", popUp);
        // The field name is kept exactly as spelled so that Fields.Find can match it.
        Fields.Set(guiController, "pauseMenuContdown", Make.Label(s, "PauseCountdown"));
    }

    /// <summary>
    /// "StoreScreen": "SmallPack", "MediumPack", "BigPack" (gain and price labels),
    /// "CoinsForVideo" (its gain) and "Home". The StoreScreen component sits on the always-active
    /// GUI root so it hears the data load and IAPManager finds it.
    /// </summary>
    private void BuildStore(Transform root)
    {
        // Only the screen's visuals go on this inactive object; the StoreScreen component stays on
        // the active root made in BuildGui.
        GameObject screen = Make.Ui("StoreScreen", root, false);
        Transform s = screen.transform;
        Fields.Set(guiController, "store", screen);

        CommonButton small = Make.Button(s, "SmallPack", storeScreen.OnSmallPackClick);
        CommonButton medium = Make.Button(s, "MediumPack", storeScreen.OnMediumPackClick);
        CommonButton big = Make.Button(s, "BigPack", storeScreen.OnBigPackClick);
        CommonButton video = Make.Button(s, "CoinsForVideo", storeScreen.OnWatchRVForCoinsClick);
        Make.Button(s, "Home", guiController.OnHomeClick);

        Fields.Set(storeScreen, "smallPackCoinsGainValue", Make.Label(small.transform, "SmallPackGain"));
        Fields.Set(storeScreen, "smallPackCostValue", Make.Label(small.transform, "SmallPackCost"));
        Fields.Set(storeScreen, "mediumPackCoinsGainValue", Make.Label(medium.transform, "MediumPackGain"));
        Fields.Set(storeScreen, "mediumPackCostGainValue", Make.Label(medium.transform, "MediumPackCost"));
        Fields.Set(storeScreen, "bigPackCoinsGainValue", Make.Label(big.transform, "BigPackGain"));
        Fields.Set(storeScreen, "bigPackCostGainValue", Make.Label(big.transform, "BigPackCost"));
        Fields.Set(storeScreen, "coinsGainForVideoValue", Make.Label(video.transform, "CoinsForVideoGain"));
        // This field is given the CommonButton itself, not its gameObject, unlike the other button
        // fields, so the field must be typed to accept a CommonButton.
        Fields.Set(storeScreen, "rvForCoinsButton", video);
    }

    /// <summary>
    /// "SettingsScreen": tabs "GeneralTab" (default) and "AboutTab" (InlayButtons). General:
    /// toggles "Music" / "Sound", "SignIn" (label follows the sign-in state), "RestorePurchases",
    /// "RemoveAds", "RateApp", "MoreApps", "ClearSaves", "TestAchievementsMode". About: web links
    /// "PrivacyPolicy" and "TermsOfUse". "Home" closes.
    /// </summary>
    private void BuildSettings(Transform root)
    {
        GameObject screen = Make.Ui("SettingsScreen", root, false);
        Transform s = screen.transform;
        Fields.Set(guiController, "settings", screen);

        // Each tab owns one of these groups; the general group starts shown and the about group
        // hidden, matching which tab is the default.
        GameObject general = Make.Ui("GeneralGroup", s);
        GameObject about = Make.Ui("AboutGroup", s, false);
        Tab(s, "GeneralTab", general, true);
        Tab(s, "AboutTab", about, false);

        Transform g = general.transform;
        Fields.Set(sound, "musicToggle", Make.Toggle(g, "Music"));
        Fields.Set(sound, "soundToggle", Make.Toggle(g, "Sound"));

        CommonButton signIn = Make.Button(g, "SignIn", socialWrapper.OnLoginToGPSClick);
        CommonButton restore = Make.Button(g, "RestorePurchases", socialWrapper.OnRestoreIAPClick);
        CommonButton removeAds = Make.Button(g, "RemoveAds", socialWrapper.OnRemoveAdsClick);
        Make.Button(g, "RateApp", socialWrapper.OnFavoritesClick);
        Make.Button(g, "MoreApps", guiController.OnShowMoreAppsClick);
        Make.Button(g, "ClearSaves", gameDataManager.OnClearSavesClick);
        Make.Button(g, "TestAchievementsMode", gameController.OnEnableTestAchievementsModeClick);
        // Starts hidden and is handed to socialWrapper below.
        GameObject gameCenterPopup = Make.Ui("GameCenterPopup", g, false);

        Fields.Set(socialWrapper, "restorePurchasesButton", restore.gameObject);
        Fields.Set(socialWrapper, "loginToGPServices", signIn.gameObject);
        Fields.Set(socialWrapper, "loginToGameCenterPopup", gameCenterPopup);
        Fields.Set(socialWrapper, "loginGPServicesLabel", Make.Label(signIn.transform, "SignInLabel"));
        Fields.Set(socialWrapper, "loginGPSButton", signIn);
        Fields.Set(socialWrapper, "purchaseNoAdsButton", removeAds.gameObject);

        // Each link is an Image plus a WebLinkButton whose url field is set to the given string.
        WebLink(about.transform, "PrivacyPolicy", "https://example.com/privacy");
        WebLink(about.transform, "TermsOfUse", "https://example.com/terms");

        Make.Button(s, "Home", guiController.OnHomeClick);

        Fields.Set(sound, "fadeCurve", Make.Linear());
        Fields.Set(sound, "maxVolume", 0.5f);
        Fields.Set(sound, "soundFadeSpeedFactor", 2f);
        Fields.Set(sound, "gameThemeSource", gameTheme);
        Fields.Set(sound, "menuThemeSource", menuTheme);
        Fields.Set(sound, "runningAudioSource", runningSource);
        // Only menuTheme goes into this list; gameTheme and runningSource are set above but are
        // not added to it.
        Fields.Set(sound, "ignoreTimeScale", new List<AudioSource> { menuTheme });
    }

    /// <summary>
    /// Builds one tab button: its own Image is used as the tab face, white for active and gray for
    /// inactive, and the group it shows is passed as a one-element array.
    /// </summary>
    private static void Tab(Transform parent, string name, GameObject items, bool isDefault)
    {
        GameObject go = Make.Ui(name, parent);
        InlayButton tab = go.AddComponent<InlayButton>();
        Fields.Set(tab, "inlayImage", go.AddComponent<Image>());
        Fields.Set(tab, "activeInlayColor", Color.white);
        Fields.Set(tab, "inactiveInlayColor", Color.gray);
        Fields.Set(tab, "defaultInlay", isDefault);
        Fields.Set(tab, "inlayItems", new[] { items });
    }

    /// <summary>
    /// A clickable link made of an Image with a WebLinkButton; the string is stored in the
    /// component's url field by reflection.
    /// </summary>
    private static void WebLink(Transform parent, string name, string url)
    {
        GameObject go = Make.Ui(name, parent);
        go.AddComponent<Image>();
        Fields.Set(go.AddComponent<WebLinkButton>(), "url", url);
    }

    /// <summary>
    /// "DailyPrizeScreen" with "OpenPrize" and the total label; shown with the 3D "PrizeBox".
    /// </summary>
    private void BuildDailyPrizeScreen(Transform root)
    {
        GameObject screen = Make.Ui("DailyPrizeScreen", root, false);
        Transform s = screen.transform;
        // This field takes an array, here the UI screen together with the 3D prizeBox object,
        // which must already be assigned.
        Fields.Set(guiController, "dailyPrize", new[] { screen, prizeBox });

        Make.Button(s, "OpenPrize", dailyPrize.OnOpenPrizeClick);
        Fields.Set(dailyPrize, "totalCoinsGained", Make.Label(s, "TotalCoinsGained"));
    }

    /// <summary>"NotificationScreen" (GiftNotification): "Yes", "No", the time to the next gift.</summary>
    private void BuildNotification(Transform root)
    {
        GameObject screen = Make.Ui("NotificationScreen", root, false);
        Transform s = screen.transform;
        GiftNotification notification = screen.AddComponent<GiftNotification>();
        Fields.Set(guiController, "notification", screen);

        Make.Button(s, "Yes", notification.OnYesClick);
        Make.Button(s, "No", notification.OnNoClick);
        Fields.Set(notification, "timeLeftText", Make.Label(s, "NotificationTimeLeft"));
    }

    /// <summary>
    /// "ShareRecordScreen": the record picture, the best distance, "Share" (with the bonus icon
    /// and its value), "Restart" (a new run on a fresh track) and "Home".
    /// </summary>
    private void BuildShareRecord(Transform root)
    {
        GameObject screen = Make.Ui("ShareRecordScreen", root, false);
        Transform s = screen.transform;
        // Takes an array as well; here it holds only the one screen.
        Fields.Set(guiController, "shareDistanceRecord", new[] { screen });

        // The picture's RawImage is handed to screenshotHelper as fullScreenWithGui below.
        RawImage picture = Make.Ui("RecordPicture", s).AddComponent<RawImage>();
        bestDistanceLabels.Add(Make.Label(s, "RecordDistance"));
        CommonButton share = Make.Button(s, "Share", screenshotHelper.OnShareClick);
        shareIcons.Add(Make.Image(share.transform, "ShareIcon"));
        GameObject bonus = Make.Ui("ShareBonusIcon", share.transform);
        // The bonus value label belongs to gameDataManager, while the icon that holds it goes to
        // screenshotHelper.
        Fields.Set(gameDataManager, "shareScreenshotBonusValue", Make.Label(bonus.transform, "ShareBonusValue"));
        Make.Button(s, "Restart", gameController.OnRestartClick);
        Make.Button(s, "Home", guiController.OnHomeClick);

        Fields.Set(screenshotHelper, "fullScreenWithGui", picture);
        Fields.Set(screenshotHelper, "shareCoinsBonusIcon", bonus);
    }

    /// <summary>
    /// "ShareProgressScreen" (ShareProgressScreen): the collection texts, one icon a skin (each
    /// with a "?" label), "ShareCollection" (with its bonus icon and value) and "Home".
    /// </summary>
    private void BuildShareProgress(Transform root)
    {
        GameObject screen = Make.Ui("ShareProgressScreen", root, false);
        Transform s = screen.transform;
        shareProgressScreen = screen.AddComponent<ShareProgressScreen>();
        Fields.Set(guiController, "shareProgress", new[] { screen });

        Fields.Set(shareProgressScreen, "bestScoreText", Make.Label(s, "CollectionText"));
        Fields.Set(shareProgressScreen, "collectionTextTop", Make.Label(s, "CollectionTop"));
        // One icon per entry in the progress data, so three entries make ProgressIcon0 to
        // ProgressIcon2, each with a child label named like "ProgressIcon0Lock"; an empty list
        // gives an empty array.
        Image[] icons = new Image[DataAssets.Progress.progressIcons.Length];
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i] = Make.Image(s, "ProgressIcon" + i);
            Make.Label(icons[i].transform, "ProgressIcon" + i + "Lock");
        }

        Fields.Set(shareProgressScreen, "progressImages", icons);
        Fields.Set(shareProgressScreen, "locked", Make.Sprite("Locked"));
        Fields.Set(shareProgressScreen, "progressDataContainer", DataAssets.Progress);
        // shareCollection is both set as this field and used as the handler of the
        // "ShareCollection" button below, so it must be assigned before BuildGui runs.
        Fields.Set(shareProgressScreen, "shareCollection", shareCollection);

        CommonButton share = Make.Button(s, "ShareCollection", shareCollection.OnShareCollectionClick);
        shareIcons.Add(Make.Image(share.transform, "ShareIcon"));
        GameObject bonus = Make.Ui("CollectionBonusIcon", share.transform);
        Fields.Set(gameDataManager, "shareCollectionScreenshotBonusValue", Make.Label(bonus.transform, "CollectionBonusValue"));
        Fields.Set(shareCollection, "coinBonusForShareIcon", bonus);
        Make.Button(s, "Home", guiController.OnHomeClick);
    }

    /// <summary>
    /// "TutorialScreen" (TutorialScreen): the page picture, header and text, nine dots,
    /// "NextPage", "PreviousPage", the swipe area "TutorialSwipe" and "Home".
    /// </summary>
    private void BuildTutorialScreen(Transform root)
    {
        GameObject screen = Make.Ui("TutorialScreen", root, false);
        Transform s = screen.transform;
        TutorialScreen tutorialScreen = screen.AddComponent<TutorialScreen>();
        Fields.Set(guiController, "tutorial", screen);

        GameObject swipe = Make.Ui("TutorialSwipe", s);
        swipe.AddComponent<Image>();
        // The swipe component is the same one the start menu uses for skins, made again for the
        // tutorial swipe area with the same 0.3 threshold.
        SkinSwipeDetector swipeDetector = swipe.AddComponent<SkinSwipeDetector>();
        Fields.Set(swipeDetector, "swipeThreshold", 0.3f);

        // A fixed count of nine, named Dot0 to Dot8, made whatever DataAssets.Tutorial holds.
        Image[] dots = new Image[9];
        for (int i = 0; i < dots.Length; i++)
        {
            dots[i] = Make.Image(s, "Dot" + i);
        }

        CommonButton next = Make.Button(s, "NextPage", tutorialScreen.OnScrollNext);
        CommonButton previous = Make.Button(s, "PreviousPage", tutorialScreen.OnScrollPrevious);
        Make.Button(s, "Home", guiController.OnHomeClick);

        Fields.Set(tutorialScreen, "tutorialDataContainer", DataAssets.Tutorial);
        Fields.Set(tutorialScreen, "skinSwipeDetector", swipeDetector);
        Fields.Set(tutorialScreen, "centralScreenshot", Make.Image(s, "PageScreenshot"));
        Fields.Set(tutorialScreen, "tutorialHeader", Make.Label(s, "PageHeader"));
        Fields.Set(tutorialScreen, "tutorialDescription", Make.Label(s, "PageDescription"));
        Fields.Set(tutorialScreen, "dots", dots);
        Fields.Set(tutorialScreen, "buttonRight", next.gameObject);
        Fields.Set(tutorialScreen, "buttonLeft", previous.gameObject);
    }

    /// <summary>
    /// "ScreenshotCanvas": the overlay drawn on the record picture (ScreenshotHelper hides it at
    /// once and shows it while it takes the picture).
    /// </summary>
    private void BuildScreenshotCanvas(Transform root)
    {
        // Left active here; the summary above says ScreenshotHelper hides it.
        GameObject canvas = Make.Ui("ScreenshotCanvas", root);
        Transform c = canvas.transform;
        Fields.Set(screenshotHelper, "screenshotGuiCanvas", canvas);
        Fields.Set(screenshotHelper, "screenshotImageAtCameraGui", Make.Ui("ScreenshotGame", c).AddComponent<RawImage>());
        Fields.Set(screenshotHelper, "stackRecordText", Make.Label(c, "StackRecord"));
        // Second of the two distance labels BuildGui later hands to levelMover.
        bestDistanceLabels.Add(Make.Label(c, "ScreenshotDistance"));
    }

    /// <summary>
    /// "CoinsCounter" (always shown): the coins label, the coin icon and the green cross; pressing
    /// it opens the store where the cross shows.
    /// </summary>
    private void BuildCoinsCounter(Transform root)
    {
        // Parented straight to the root, not to a screen, so it stays visible whichever screen is
        // active.
        CommonButton button = Make.Button(root, "CoinsCounter", guiController.OnCoinsCounterClick);
        GameObject go = button.gameObject;
        HorizontalLayoutGroup group = go.AddComponent<HorizontalLayoutGroup>();
        // RectOffset takes left, right, top and bottom, so the row is indented 80 on the left and
        // 10 on the other sides.
        group.padding = new RectOffset(80, 10, 10, 10);
        // The layout group lines up the children in creation order, left to right: green cross,
        // coin icon, then coins label.
        Image greenCross = Make.Image(go.transform, "GreenCross");
        coinIcon = Make.Image(go.transform, "CoinIcon").transform;
        coinsLabel = Make.Label(go.transform, "CoinsValue");

        Fields.Set(coinsCounter, "coinsLabel", coinsLabel);
        Fields.Set(coinsCounter, "greenCross", greenCross);
        Fields.Set(coinsCounter, "coinsCounterGroup", group);

        // The coin icon and label are shared with dailyPrize, so both dailyPrize and coinsCounter
        // refer to these same two objects.
        Fields.Set(dailyPrize, "coinsCounterIcon", coinIcon);
        Fields.Set(dailyPrize, "coinsCounterText", coinsLabel);
    }
}
