// What Unity's scene files would hold: scene 0 (splash) and scene 1 (the game), built in code.
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.Tools;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Registers the builders of the two scenes of the build.</summary>
public static class Scenes
{
    /// <summary>Seconds the splash shows before scene 1 loads.</summary>
    public const float SplashLength = 1.5f;

    /// <summary>Registers scene 0 (splash) and scene 1 (the game) with SceneManager.</summary>
    public static void Register()
    {
        // Scenes are registered by index, and Program.Main calls Register before it loads scene 0,
        // so both builders are in place before the splash or the game scene is requested.
        SceneManager.Register(0, BuildSplash);
        SceneManager.Register(1, BuildGame);
    }

    /// <summary>Scene 0: a camera and the SplashscreenHelper that loads scene 1.</summary>
    private static void BuildSplash()
    {
        // The splash holds only a camera and the helper, so no data assets or prefabs exist until
        // scene 1 is built.
        Make.Obj("Main Camera", null).AddComponent<Camera>();
        SplashscreenHelper splash = Make.Obj("Splashscreen", null).AddComponent<SplashscreenHelper>();
        // Both platform fields get the same SplashLength, so the wait is 1.5 seconds whichever of
        // the two the helper reads.
        Fields.Set(splash, "splashScreenLengthAndroid", SplashLength);
        Fields.Set(splash, "splashScreenLengthIOS", SplashLength);
    }

    /// <summary>Scene 1: the data assets, the prefabs, then the world and the GUI.</summary>
    private static void BuildGame()
    {
        // The order is fixed: Prefabs.Build reads DataAssets.GroundMaterial, and BuildWorld copies
        // both DataAssets and Prefabs fields into components, so swapping any of these calls would
        // hand null references to the scene.
        DataAssets.Build();
        // Prefabs.Build runs on every build of scene 1, so a reload replaces the static prefab
        // fields with a fresh set rather than reusing the last one.
        Prefabs.Build();
        GameScene scene = new GameScene();
        scene.BuildWorld();
        scene.BuildGui();
        // Wire comes last, once BuildWorld and BuildGui have filled the fields of this instance.
        scene.Wire();
    }
}

/// <summary>
/// The game scene's objects. Made in the order Unity would wake them (Awake runs after the build,
/// object by object in creation order), then their serialized fields are set.
/// </summary>
internal sealed partial class GameScene
{
    /// <summary>
    /// References kept from BuildWorld so later steps of this class can hand components to each
    /// other; each stays null until BuildWorld has run.
    /// </summary>
    private GameController gameController;
    private GameDataManager gameDataManager;
    private ThemesPool themesPool;
    private SkinsPool skinsPool;
    private EmitHelper emitHelper;
    private BackgroundSoundController sound;
    private AudioSource gameTheme;
    private AudioSource menuTheme;
    private SocialWrapper socialWrapper;
    private ScreenshotHelper screenshotHelper;
    private ShareCollection shareCollection;
    private NativeShare nativeShare;

    /// <summary>
    /// Level objects made by BuildLevel; chunkMaps is the same array later given to
    /// PlayerMapLinker.
    /// </summary>
    private LevelMover levelMover;
    private ChunkGenerator chunkGenerator;
    private TutorialController tutorialController;
    private ChunkMap[] chunkMaps;
    private RunRecordTrigger runRecordMark;
    private TransitionsGenerator transitionsGenerator;
    private ChunkRecycler chunkRecycler;
    private PlayerMapLinker playerMapLinker;

    /// <summary>
    /// Player objects made by BuildPlayer.
    /// </summary>
    private PlayerController playerController;
    private PlayerTowerController playerTower;
    private AudioSource runningSource;
    private DustController dust;
    private BackgroundController background;
    private CameraFollow cameraFollow;

    /// <summary>
    /// Menu objects made near the end of BuildWorld.
    /// </summary>
    private SkinScroller skinScroller;
    private DailyPrize dailyPrize;
    private SkinFader skinFader;

    /// <summary>The objects outside the GUI, in wake order.</summary>
    public void BuildWorld()
    {
        // The camera starts at x 4, the same x as the Player and Dust objects, so it begins over
        // the player's lane.
        GameObject cameraObject = Make.Obj("Main Camera", null, new Vector3(4, 6, -6));
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<AudioListener>();
        // CameraFollow must exist before BuildLevel, which sets its onLevelDownCurve.
        cameraFollow = cameraObject.AddComponent<CameraFollow>();

        // GameController and GameDataManager share one object made straight after the camera, so
        // in creation order they wake right after the camera's components.
        GameObject controller = Make.Obj("GameController", null);
        gameController = controller.AddComponent<GameController>();
        gameDataManager = controller.AddComponent<GameDataManager>();

        themesPool = Make.Obj("ThemesPool", null).AddComponent<ThemesPool>();
        skinsPool = Make.Obj("SkinsPool", null).AddComponent<SkinsPool>();
        emitHelper = Make.Obj("EmitHelper", null).AddComponent<EmitHelper>();

        GameObject soundObject = Make.Obj("Sound", null);
        sound = soundObject.AddComponent<BackgroundSoundController>();
        // The two themes are children of Sound; this code keeps their sources in fields but
        // assigns them no clips.
        gameTheme = Make.Obj("GameTheme", soundObject.transform).AddComponent<AudioSource>();
        menuTheme = Make.Obj("MenuTheme", soundObject.transform).AddComponent<AudioSource>();

        GameObject social = Make.Obj("Social", null);
        socialWrapper = social.AddComponent<SocialWrapper>();
        social.AddComponent<AchievementsMonitor>();
        // The IAPManager component is added but not kept in a field.
        Make.Obj("IAPManager", null).AddComponent<IAPManager>();
        nativeShare = Make.Obj("NativeShare", null).AddComponent<NativeShare>();

        // The screenshot camera sits at the main camera's position, (4, 6, -6), and renders into a
        // 512 by 512 texture with a 24-bit depth buffer.
        GameObject screenshot = Make.Obj("ScreenshotHelper", null);
        screenshotHelper = screenshot.AddComponent<ScreenshotHelper>();
        Camera screenshotCamera = Make.Obj("ScreenshotCamera", screenshot.transform, new Vector3(4, 6, -6)).AddComponent<Camera>();
        Fields.Set(screenshotHelper, "screenshotCamera", screenshotCamera);
        Fields.Set(screenshotHelper, "screenshotTexture", new RenderTexture(512, 512, 24));
        Fields.Set(screenshotHelper, "nativeShare", nativeShare);

        GameObject collection = Make.Obj("ShareCollection", null);
        shareCollection = collection.AddComponent<ShareCollection>();
        // The collection camera's object starts inactive, so it renders nothing until something
        // turns it on; its texture has the same 512 by 512 size and depth as the screenshot one.
        Camera collectionCamera = Make.Obj("CollectionCamera", collection.transform, new Vector3(0, 50, -6)).AddComponent<Camera>();
        collectionCamera.gameObject.SetActive(false);
        Fields.Set(shareCollection, "shareCollectionCamera", collectionCamera);
        Fields.Set(shareCollection, "collectionScreenshotTexture", new RenderTexture(512, 512, 24));
        Fields.Set(shareCollection, "nativeShare", nativeShare);

        // BuildLevel sets fields on themesPool, skinsPool, emitHelper and cameraFollow, so it must
        // run after they are created; BuildPlayer follows so the level objects wake before the
        // player's.
        BuildLevel();
        BuildPlayer();

        // The background is a separate root at (4, 10, 60), on the lane of the camera and player.
        GameObject backgroundObject = Make.Obj("Background", null, new Vector3(4, 10, 60));
        Make.Renderer(backgroundObject, "Background", Make.Material("Background"));
        background = backgroundObject.AddComponent<BackgroundController>();
        Fields.Set(background, "changeTextureSpeed", 2f);
        Fields.Set(background, "scrollSpeed", 0.1f);

        // The fader's mesh renderer is on its child "GuiBackground", not on the fader's own
        // object.
        GameObject faderObject = Make.Obj("SkinFader", null);
        skinFader = faderObject.AddComponent<SkinFader>();
        GameObject guiBackground = Make.Obj("GuiBackground", faderObject.transform);
        Fields.Set(skinFader, "guiBackgroundMeshRenderer", Make.Renderer(guiBackground, "GuiBackground", Make.Material("GuiBackground")));
        Fields.Set(skinFader, "fadeCurve", Make.Linear());
        Fields.Set(skinFader, "fadeSpeed", 2f);

        // The skin scroller and daily prize are created last in the world, so they wake after
        // everything above.
        BuildSkinScroller();
        BuildDailyPrize();
    }

    /// <summary>
    /// "Level" (LevelMover) moves the world toward the player. Its child "LevelGenerator" carries
    /// LevelGenerator, ChunkGenerator and TutorialController and is the parent of the ChunkMaps;
    /// the previous-record mark is a child of Level. "Transitions" (TransitionsGenerator, moved by
    /// LevelMover alongside) holds the ring of transition slots.
    /// </summary>
    private void BuildLevel()
    {
        // The Level root carries LevelMover, and the generator, chunks and record mark are all its
        // descendants.
        GameObject level = Make.Obj("Level", null);
        levelMover = level.AddComponent<LevelMover>();

        GameObject generator = Make.Obj("LevelGenerator", level.transform);
        generator.AddComponent<LevelGenerator>();
        chunkGenerator = generator.AddComponent<ChunkGenerator>();
        tutorialController = generator.AddComponent<TutorialController>();

        // Three chunk maps, "Chunk0" to "Chunk2", each with a BoxCollider and each a child of the
        // generator.
        chunkMaps = new ChunkMap[3];
        for (int i = 0; i < chunkMaps.Length; i++)
        {
            GameObject chunk = Make.Obj("Chunk" + i, generator.transform);
            chunk.AddComponent<BoxCollider>();
            chunkMaps[i] = chunk.AddComponent<ChunkMap>();
        }

        // The record mark starts at z 100000 under Level; LevelMover gets its transform as
        // previousRecordMark.
        GameObject mark = Make.Obj("RunRecordMark", level.transform, new Vector3(0, 0, 100000));
        Animator markAnimator = mark.AddComponent<Animator>();
        runRecordMark = mark.AddComponent<RunRecordTrigger>();
        Make.Renderer(Make.Obj("Flag", mark.transform), "RecordFlag", Make.Material("RecordFlag"));
        Fields.Set(runRecordMark, "animator", markAnimator);
        // The mark gets a live pick-up burst of its own from AddPickUpEffect, not the shared
        // PickUpEffect prefab.
        Fields.Set(runRecordMark, "pickableItemEffect", Prefabs.AddPickUpEffect(mark.transform));

        GameObject transitions = Make.Obj("Transitions", null);
        transitionsGenerator = transitions.AddComponent<TransitionsGenerator>();
        // Four empty children "TransitionSlot0" to "TransitionSlot3" form the ring of transition
        // slots under the Transitions root.
        for (int i = 0; i < 4; i++)
        {
            Make.Obj("TransitionSlot" + i, transitions.transform);
        }

        chunkRecycler = Make.Obj("ChunkRecycler", null).AddComponent<ChunkRecycler>();
        playerMapLinker = Make.Obj("PlayerMapLinker", null).AddComponent<PlayerMapLinker>();

        // These assignments read Prefabs' static fields, which are null unless Prefabs.Build has
        // already run.
        Fields.Set(chunkGenerator, "pitObstaclePrefab", Prefabs.Pit);
        Fields.Set(chunkGenerator, "coinPrefab", Prefabs.Coin);
        Fields.Set(chunkGenerator, "chestPrefab", Prefabs.Chest);
        Fields.Set(chunkGenerator, "rollingObstaclePrefab", Prefabs.RollingObstacle);
        Fields.Set(chunkGenerator, "trapPrefab", Prefabs.Trap);
        Fields.Set(chunkGenerator, "shovelPrefab", Prefabs.Shovel);
        Fields.Set(chunkGenerator, "slowMotionPrefab", Prefabs.SlowMotion);
        Fields.Set(chunkGenerator, "ghostBonusPrefab", Prefabs.Ghost);
        Fields.Set(chunkGenerator, "transitionsGenerator", transitionsGenerator);

        // Both drop chances are set to one half.
        Fields.Set(transitionsGenerator, "possibilityOfConsumableDrop", 0.5f);
        Fields.Set(transitionsGenerator, "possibilityOfLadderDrop", 0.5f);
        // Transitions use the big coin, while chunks get the ordinary coin.
        Fields.Set(transitionsGenerator, "coinPrefab", Prefabs.BigCoin);
        Fields.Set(transitionsGenerator, "ladderPrefab", DataAssets.LadderPrefab);
        Fields.Set(transitionsGenerator, "playerEnteredNewThemeTrigger", DataAssets.NewThemeTriggerPrefab);
        Fields.Set(transitionsGenerator, "transitionChunkPool", DataAssets.Transitions);
        Fields.Set(transitionsGenerator, "transitionFloorPrefab", DataAssets.TransitionFloorPrefab);

        // The recycler and LevelMover both receive the same Transitions transform.
        Fields.Set(chunkRecycler, "transitionsRoot", transitions.transform);

        Fields.Set(playerMapLinker, "chunkMaps", chunkMaps);
        Fields.Set(playerMapLinker, "chunkRecycler", chunkRecycler);
        Fields.Set(playerMapLinker, "buryPitSignPrefab", Prefabs.BuryPitSign);
        Fields.Set(playerMapLinker, "buryPitSignGroundPrefab", Prefabs.BuryPitSignGround);

        Fields.Set(levelMover, "transitionsRoot", transitions.transform);
        Fields.Set(levelMover, "previousRecordMark", mark.transform);

        Fields.Set(themesPool, "themesContainer", DataAssets.Themes);
        Fields.Set(themesPool, "groundPrefab", Prefabs.Ground);
        Fields.Set(themesPool, "groundRetroWavePrefab", Prefabs.GroundRetroWave);
        Fields.Set(themesPool, "groundWithShadowPrefab", Prefabs.GroundWithShadow);
        Fields.Set(themesPool, "selfElumStickPrefab", Prefabs.SelfElumStick);

        // The skins container goes through a direct field assignment, while the other fields here
        // are set through Fields.Set.
        skinsPool.skinsContainer = DataAssets.Skins;
        Fields.Set(emitHelper, "particlesPrefab", Prefabs.PitParticles);

        // Level-down curve: LevelMover and the cubes use it without its last key (1 down to 0),
        // the camera with it (dips a unit and comes back).
        cameraFollow.onLevelDownCurve = Make.Curve(0f, 1f, 0.4f, 0f, 1f, 1f);
    }

    /// <summary>
    /// "Player" (PlayerController) stands on lane 4; its child "PlayerTower"
    /// (PlayerTowerController) keeps "BaseBody" as child 0 and the tower slots after it. "Dust"
    /// follows the base body.
    /// </summary>
    private void BuildPlayer()
    {
        // Player and Dust both start at (4, 0, 0), putting the dust under the base body from the
        // first frame.
        GameObject player = Make.Obj("Player", null, new Vector3(4, 0, 0));
        playerController = player.AddComponent<PlayerController>();

        GameObject tower = Make.Obj("PlayerTower", player.transform);
        playerTower = tower.AddComponent<PlayerTowerController>();
        // BaseBody is the first child made under PlayerTower, which is what makes it child 0 with
        // any slots after it.
        GameObject baseBody = Make.Obj("BaseBody", tower.transform);
        Rigidbody baseRigidbody = baseBody.AddComponent<Rigidbody>();
        HingeJoint baseJoint = baseBody.AddComponent<HingeJoint>();

        GameObject sounds = Make.Obj("PlayerSounds", player.transform);
        runningSource = sounds.AddComponent<AudioSource>();
        // The running sound loops on its own source; three more sources for one-off effects are
        // gathered in a list.
        runningSource.loop = true;
        List<AudioSource> sfx = new List<AudioSource>();
        for (int i = 0; i < 3; i++)
        {
            sfx.Add(Make.Obj("Sfx" + i, sounds.transform).AddComponent<AudioSource>());
        }

        // With keys read as time and value pairs like the level-down curve, the move curve rises
        // from 0 at time 0 to 1 at time 0.3.
        Fields.Set(playerController, "moveCurve", Make.Curve(0f, 0f, 0.3f, 1f));
        playerController.facingRotationDelay = 0.5f;
        // The controller's playerMeshController is the tower controller made above.
        Fields.Set(playerController, "playerMeshController", playerTower);

        Fields.Set(playerTower, "slotPrefab", Prefabs.Slot);
        Fields.Set(playerTower, "baseBody", baseRigidbody);
        Fields.Set(playerTower, "baseJoint", baseJoint);
        Fields.Set(playerTower, "ghostPrefab", Prefabs.Ghost);
        Fields.Set(playerTower, "defaultPlayerMaterial", DataAssets.PlayerMaterial);
        Fields.Set(playerTower, "transparentPlayerMaterial", Make.Material("PlayerTransparent"));
        // The blink curve runs from value 1 at time 0 to value 3 at time 1.
        Fields.Set(playerTower, "blinkCurve", Make.Curve(0f, 1f, 1f, 3f));
        Fields.Set(playerTower, "runningAudioSource", runningSource);
        Fields.Set(playerTower, "sfxAudioSources", sfx);
        Fields.Set(playerTower, "runSmall", Make.Clip("RunSmall"));
        Fields.Set(playerTower, "runMedium", Make.Clip("RunMedium"));
        Fields.Set(playerTower, "runHigh", Make.Clip("RunHigh"));
        Fields.Set(playerTower, "wallHitSound", Make.Clip("WallHit"));
        Fields.Set(playerTower, "cubeFallSound", Make.Clip("CubeFall"));
        Fields.Set(playerTower, "cubeCollectedSound", Make.Clip("CubeCollected"));
        Fields.Set(playerTower, "ghostCollectedSound", Make.Clip("GhostCollected"));
        Fields.Set(playerTower, "ghostLostSound", Make.Clip("GhostLost"));
        Fields.Set(playerTower, "dragFactor", 0.3f);

        GameObject dustObject = Make.Obj("Dust", null, new Vector3(4, 0, 0));
        dust = dustObject.AddComponent<DustController>();
        // Dust gets two particle systems, "DustLight" then "Dust", in that array order.
        Fields.Set(dust, "particles", new[]
        {
            Make.Particles(dustObject.transform, "DustLight"),
            Make.Particles(dustObject.transform, "Dust")
        });
    }

    /// <summary>
    /// "SkinScroller": one SkinElement a shop skin, each with "lockedSkin", "unlockedSkin" (the
    /// models, with Animators) and "unlockedSkinHidden" (question icons); the three camera points.
    /// Shown with the main menu.
    /// </summary>
    private void BuildSkinScroller()
    {
        // Left, right and centre points sit 4 units ahead of the scroller at x -6, 6 and 0.
        GameObject scroller = Make.Obj("SkinScroller", null, new Vector3(0, 40, 0));
        skinScroller = scroller.AddComponent<SkinScroller>();

        Transform left = Make.Obj("LeftFromCamera", scroller.transform, new Vector3(-6, 0, 4)).transform;
        Transform right = Make.Obj("RightFromCamera", scroller.transform, new Vector3(6, 0, 4)).transform;
        Transform center = Make.Obj("CentralCamera", scroller.transform, new Vector3(0, 0, 4)).transform;

        List<SkinElement> elements = new List<SkinElement>();
        List<Transform> questionIcons = new List<Transform>();
        Material skinMaterial = DataAssets.PlayerMaterial;
        // One SkinElement per entry in skinShopItems; an empty list gives an empty skinElements
        // array.
        foreach (SkinShopData item in DataAssets.SkinsShop.skinShopItems)
        {
            // Every element starts at (6, 0, 4), the right point's local position.
            GameObject elementObject = Make.Obj("Skin" + item.skinType, scroller.transform, new Vector3(6, 0, 4));
            SkinElement element = elementObject.AddComponent<SkinElement>();
            element.skinType = item.skinType;

            GameObject locked = Make.Obj("lockedSkin", elementObject.transform);
            Make.Renderer(locked, item.name + "Locked", skinMaterial);
            GameObject unlocked = Make.Obj("unlockedSkin", elementObject.transform);
            for (int i = 0; i < 3; i++)
            {
                // The three models sit at x -1, 0 and 1 for i = 0, 1, 2.
                GameObject model = Make.Obj(item.name + "Model" + i, unlocked.transform, new Vector3(i - 1, 0, 0));
                model.AddComponent<Animator>();
                Make.Renderer(model, item.name, skinMaterial);
            }

            GameObject hidden = Make.Obj("unlockedSkinHidden", elementObject.transform);
            for (int i = 0; i < 3; i++)
            {
                GameObject icon = Make.Obj("QuestionIcon" + i, hidden.transform, new Vector3(i - 1, 0, 0));
                Make.Renderer(icon, "QuestionIcon", skinMaterial);
                // Icons from all skins go into one shared list, three per skin, so five shop items
                // give fifteen icons.
                questionIcons.Add(icon.transform);
            }

            Fields.Set(element, "lockedSkin", locked.transform);
            Fields.Set(element, "unlockedSkin", unlocked.transform);
            Fields.Set(element, "unlockedSkinHidden", hidden.transform);
            elements.Add(element);
        }

        // The scroller receives the elements in the same order as skinShopItems.
        Fields.Set(skinScroller, "skinElements", elements.ToArray());
        Fields.Set(skinScroller, "skinsShopContainer", DataAssets.SkinsShop);
        Fields.Set(skinScroller, "leftFromCameraPoint", left);
        Fields.Set(skinScroller, "rightFromCameraPoint", right);
        Fields.Set(skinScroller, "centralCameraPoint", center);
        // The buy particles are a child of the central point.
        Fields.Set(skinScroller, "onBuyParticles", new[] { Make.Particles(center, "OnBuy") });
        Fields.Set(skinScroller, "scrollCurve", Make.Linear());
        Fields.Set(skinScroller, "scrollSpeed", 2f);
        Fields.Set(skinScroller, "questionIcons", questionIcons);
    }

    /// <summary>
    /// "DailyPrize" stays active (it picks the first screen once the data is loaded); its
    /// Animator's "OpenBox" state calls OnBoxOpened after the box has opened. "PrizeBox" holds the
    /// coins blown to the counter; it is shown with the prize screen.
    /// </summary>
    private void BuildDailyPrize()
    {
        // The Animator is on the DailyPrize object itself, so prizeBoxAnimator below refers to it
        // and not to anything under PrizeBox.
        GameObject prizeObject = Make.Obj("DailyPrize", null);
        Animator animator = prizeObject.AddComponent<Animator>();
        animator.AddStateEvent("OpenBox", 1f, "OnBoxOpened");
        dailyPrize = prizeObject.AddComponent<DailyPrize>();

        // PrizeBox is a separate root at y 80, not a child of DailyPrize.
        GameObject box = Make.Obj("PrizeBox", null, new Vector3(0, 80, 0));
        Make.Renderer(Make.Obj("Box", box.transform), "PrizeBox", Make.Material("PrizeBox"));
        Transform blowCenter = Make.Obj("CoinsBlowCenter", box.transform).transform;
        Transform[] coins = new Transform[8];
        for (int i = 0; i < coins.Length; i++)
        {
            // Angles step by π/4, so eight coins sit 45 degrees apart on a circle of radius 0.3 in
            // the XY plane; i = 2 gives 90 degrees and places that coin at (0, 0.3, 0).
            float angle = i * Mathf.PI / 4f;
            GameObject coin = Make.Obj("PrizeCoin" + i, box.transform, new Vector3(Mathf.Cos(angle) * 0.3f, Mathf.Sin(angle) * 0.3f, 0));
            Make.Renderer(coin, "PrizeCoin", Make.Material("PrizeCoins"));
            coins[i] = coin.transform;
        }

        // The box is deactivated only after all its children exist, and it is kept in prizeBox.
        box.SetActive(false);
        prizeBox = box;

        Fields.Set(dailyPrize, "prizeBoxAnimator", animator);
        Fields.Set(dailyPrize, "onOpenBoxParticles", new[] { Make.Particles(box.transform, "OpenBox") });
        Fields.Set(dailyPrize, "coinsBlowCenter", blowCenter);
        Fields.Set(dailyPrize, "coinsModels", coins);
        Fields.Set(dailyPrize, "coinsMaterial", Make.Material("PrizeCoins"));
        // The counter-scale curve goes from 0 at time 0 up to 1 at time 0.5 and back to 0 at time
        // 1.
        Fields.Set(dailyPrize, "coinsCounterScaleEffectCurve", Make.Curve(0f, 0f, 0.5f, 1f, 1f, 0f));
    }

    /// <summary>
    /// Holds the inactive PrizeBox root set in BuildDailyPrize; it is null before that method runs.
    /// </summary>
    private GameObject prizeBox;
}
