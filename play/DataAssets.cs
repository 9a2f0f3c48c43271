// The game's data assets as the Unity editor's asset files would hold them, with the prefabs they hold.
using System.Collections.Generic;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Sound;
using Assets.Scripts.Themes;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Builds the ScriptableObjects (skins, shop, themes, transitions, sounds, tutorial pages, progress
/// icons), the "Master" mixer and the prefabs they hold, with blank meshes, materials, clips and
/// sprites named as the code looks them up.
/// </summary>
public static class DataAssets
{
    /// <summary>The sound keys the code asks SoundManager for.</summary>
    public static readonly string[] SoundKeys =
    {
        "AllCubesLost", "BackToMain", "Ball", "BigCoin", "Buy", "Chest", "Click", "Clock", "Coin",
        "Error", "Gameover", "Gift", "Ladder", "NewSkinAppear", "Pause", "Pause_Countdown", "Play",
        "Record", "Shovel_Use", "Trap_Bullet", "Trap_Button", "Unpaused"
    };

    /// <summary>Skins for SkinsPool.skinsContainer and GameDataManager.skinsContainer.</summary>
    public static SkinsContainer Skins;
    /// <summary>Shop order and costs of the skins, for SkinScroller.skinsShopContainer.</summary>
    public static SkinsShopContainer SkinsShop;
    /// <summary>Stages, their ground meshes and decorations, for ThemesPool.themesContainer.</summary>
    public static ThemesContainer Themes;
    /// <summary>The transition step prefabs, for TransitionsGenerator.transitionChunkPool.</summary>
    public static TransitionChunkPool Transitions;
    /// <summary>Every sound key with a blank clip; registered as Resources "SoundData/SoundListData".</summary>
    public static SoundList Sounds;
    /// <summary>The nine tutorial pages, for TutorialScreen.tutorialDataContainer.</summary>
    public static TutorialDataContainer Tutorial;
    /// <summary>One icon pair a skin, for ShareProgressScreen.progressDataContainer.</summary>
    public static ProgressDataContainer Progress;
    /// <summary>The "Master" mixer; registered as Resources "Master".</summary>
    public static AudioMixer Master;

    /// <summary>Transition step prefabs held by Transitions, in its order.</summary>
    public static GameObject[] TransitionPrefabs;
    /// <summary>Floor stub under a transition step, for TransitionsGenerator.transitionFloorPrefab.</summary>
    public static GameObject TransitionFloorPrefab;
    /// <summary>Ladder before a hill wall, for TransitionsGenerator.ladderPrefab.</summary>
    public static GameObject LadderPrefab;
    /// <summary>Theme boundary trigger, for TransitionsGenerator.playerEnteredNewThemeTrigger.</summary>
    public static GameObject NewThemeTriggerPrefab;
    /// <summary>The material of every player cube, for PlayerTowerController.defaultPlayerMaterial.</summary>
    public static Material PlayerMaterial;
    /// <summary>The material of the transition, floor stub and ladder renderers.</summary>
    public static Material GroundMaterial;

    private static readonly List<Object> made = new List<Object>();

    /// <summary>
    /// Makes every asset, once: later calls keep the same assets, as Unity does across scene
    /// loads, unless one of them was destroyed. Registers the assets Resources.Load asks for.
    /// </summary>
    public static void Build()
    {
        if (!StillAlive())
        {
            made.Clear();
            MakeMaterials();
            MakeThemes();
            MakeSkins();
            MakeTransitions();
            MakeSounds();
            MakeTutorial();
            MakeMixer();
        }

        Resources.Register("SoundData/SoundListData", Sounds);
        Resources.Register("Master", Master);
    }

    private static bool StillAlive()
    {
        if (made.Count == 0)
        {
            return false;
        }

        foreach (Object obj in made)
        {
            if (obj == null)
            {
                return false;
            }
        }

        return true;
    }

    private static T Keep<T>(T obj) where T : Object
    {
        made.Add(obj);
        return obj;
    }

    private static T Asset<T>(string name) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return Keep(asset);
    }

    private static Mesh BlankMesh(string name)
    {
        return Keep(new Mesh { name = name });
    }

    private static Texture2D BlankTexture(string name)
    {
        Texture2D texture = new Texture2D(2, 2);
        texture.name = name;
        return Keep(texture);
    }

    private static Sprite BlankSprite(string name)
    {
        return Keep(new Sprite { name = name });
    }

    private static AudioClip BlankClip(string name)
    {
        return Keep(new AudioClip(name));
    }

    private static GameObject Prefab(GameObject root)
    {
        return Keep(EngineHost.Prefab(root));
    }

    private static void MakeMaterials()
    {
        PlayerMaterial = Keep(new Material { name = "PlayerDefault" });
        GroundMaterial = Keep(new Material { name = "Ground" });
    }

    /// <summary>
    /// Four stages in rotation order, each with its own ground meshes (names starting with the
    /// "CubeN" the lookups cut them to; a Cube6 mesh ending in '1' is the easy one) and
    /// decorations.
    /// </summary>
    private static void MakeThemes()
    {
        StageType[] order = { StageType.Sands, StageType.Canyon, StageType.Forest, StageType.NorthPole };
        Color[] colors =
        {
            new Color(0.93f, 0.8f, 0.55f), new Color(0.8f, 0.45f, 0.3f),
            new Color(0.35f, 0.6f, 0.3f), new Color(0.85f, 0.92f, 1f)
        };

        Themes = Asset<ThemesContainer>("ThemesContainer");
        Themes.stages = new List<StageData>();
        Themes.meshes = new List<StageMeshData>();
        Themes.topStuff = new List<TopStuffData>();

        for (int i = 0; i < order.Length; i++)
        {
            string stage = order[i].ToString();
            Themes.stages.Add(new StageData
            {
                stageType = order[i],
                meshId = i,
                texture = BlankTexture(stage),
                backgroundTexture = BlankTexture(stage + "Background"),
                backgroundColor = colors[i],
                pitParticlesColor = colors[i] * 0.8f,
                dustLightParticlesColor = colors[i] * 0.9f,
                dustParticlesColor = colors[i] * 0.7f
            });
            Themes.meshes.Add(new StageMeshData
            {
                themeStageName = stage,
                id = i,
                cubes2 = new[] { BlankMesh("Cube2_1"), BlankMesh("Cube2_2") },
                cubes3 = new[] { BlankMesh("Cube3_1"), BlankMesh("Cube3_2") },
                cubes6 = new[] { BlankMesh("Cube6_1"), BlankMesh("Cube6_2") },
                cube5 = BlankMesh("Cube5"),
                cube8 = BlankMesh("Cube8")
            });
            Themes.topStuff.Add(new TopStuffData
            {
                name = stage,
                stageType = order[i],
                mesh = new List<Mesh> { BlankMesh(stage + "Stuff1"), BlankMesh(stage + "Stuff2") }
            });
        }
    }

    /// <summary>
    /// Four skins: King is the default and owned; the others are locked with a coin cost. Each has
    /// two cube prefabs (the main one first) and starts its own stage.
    /// </summary>
    private static void MakeSkins()
    {
        SkinType[] types = { SkinType.King, SkinType.Cat, SkinType.Pig, SkinType.Viking };
        StageType[] stages = { StageType.Sands, StageType.Canyon, StageType.Forest, StageType.NorthPole };
        int[] costs = { 0, 100, 200, 300 };

        Skins = Asset<SkinsContainer>("SkinsContainer");
        Skins.runningCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 0.05f), new Keyframe(0.4f, 0f));
        Skins.runningCubesCount = 3;
        Skins.runShakePower = 0.02f;
        Skins.facingRotationSpeed = 5f;
        Skins.jumpUpCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f));
        Skins.fallDownCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 0f));
        Skins.jumpSpeed = 2f;
        Skins.defaultSkin = SkinType.King;
        Skins.skinsData = new List<SkinGroup>();

        SkinsShop = Asset<SkinsShopContainer>("SkinsShopContainer");
        SkinsShop.skinShopItems = new List<SkinShopData>();

        Progress = Asset<ProgressDataContainer>("ProgressData");
        Progress.progressIcons = new ProgressIconsData[types.Length];

        for (int i = 0; i < types.Length; i++)
        {
            string skin = types[i].ToString();
            Skins.skinsData.Add(new SkinGroup
            {
                name = skin,
                skinStartStage = stages[i],
                skinType = types[i],
                collectedSound = BlankClip(skin + "Collected"),
                mainSkinIndex = 0,
                skins = new List<SkinData>
                {
                    new SkinData { name = skin, skinPrefab = PlayerCube(skin) },
                    new SkinData { name = skin + "2", skinPrefab = PlayerCube(skin + "2") }
                }
            });
            SkinsShop.skinShopItems.Add(new SkinShopData { name = skin, skinType = types[i], cost = costs[i] });
            Progress.progressIcons[i] = new ProgressIconsData
            {
                name = skin,
                skinType = types[i],
                icon = BlankSprite(skin + "Icon"),
                iconLocked = BlankSprite(skin + "IconLocked")
            };
        }
    }

    /// <summary>
    /// A player cube: the root carries the Animator and CubeMeshHelper; child "Mesh" holds the
    /// renderer CubeMeshHelper moves and hides; child "Detector" holds the CubeObstacle that
    /// PlayerMapLinker finds in the children and whose parent is the collected cube.
    /// </summary>
    private static GameObject PlayerCube(string name)
    {
        GameObject root = new GameObject(name);
        root.AddComponent<Animator>();
        root.AddComponent<CubeMeshHelper>();

        GameObject mesh = Make.Obj("Mesh", root.transform);
        SkinnedMeshRenderer renderer = mesh.AddComponent<SkinnedMeshRenderer>();
        renderer.sharedMesh = BlankMesh(name);
        renderer.sharedMaterial = PlayerMaterial;

        GameObject detector = Make.Obj("Detector", root.transform);
        CubeObstacle cubeObstacle = detector.AddComponent<CubeObstacle>();
        Fields.Set(cubeObstacle, "ghost", false);

        return Prefab(root);
    }

    /// <summary>
    /// Three transition steps (depths 2, 3 and 4): a slab of ground cubes across the 9 lanes at
    /// local x 0..8, z 0..depth-1, every child with a MeshFilter and a MeshRenderer; the front row
    /// carries the wall PlayerTriggers the root's HillObstacleController listens to, the two edge
    /// lanes tagged "IgnoreForLadderSpawn". Also the floor stub, the ladder and the theme trigger.
    /// </summary>
    private static void MakeTransitions()
    {
        int[] depths = { 2, 3, 4 };
        TransitionPrefabs = new GameObject[depths.Length];
        List<TransitionChunkData> chunks = new List<TransitionChunkData>();

        Mesh front = BlankMesh("Cube2");
        Mesh frontRight = BlankMesh("Cube3");
        Mesh right = BlankMesh("Cube6");
        Mesh inner = BlankMesh("Cube5");

        for (int d = 0; d < depths.Length; d++)
        {
            GameObject root = new GameObject("Transition" + depths[d]);
            root.AddComponent<TransitionMeshesCache>();
            root.AddComponent<HillObstacleController>();

            for (int z = 0; z < depths[d]; z++)
            {
                for (int x = 0; x < 9; x++)
                {
                    GameObject cube = Make.Obj("Cube_" + x + "_" + z, root.transform, new Vector3(x, 0, z));
                    Mesh mesh = x == 8 ? (z == 0 ? frontRight : right) : (z == 0 ? front : inner);
                    Make.Renderer(cube, mesh, GroundMaterial);
                    if (z == 0)
                    {
                        cube.AddComponent<PlayerTrigger>();
                        if (x == 0 || x == 8)
                        {
                            cube.tag = "IgnoreForLadderSpawn";
                        }
                    }
                }
            }

            TransitionPrefabs[d] = Prefab(root);
            chunks.Add(new TransitionChunkData { transitionChunkPrefab = TransitionPrefabs[d], depth = depths[d] });
        }

        Transitions = Asset<TransitionChunkPool>("TransitionChunkPool");
        Fields.Set(Transitions, "transitionChunks", chunks);

        GameObject floor = new GameObject("TransitionFloor");
        floor.AddComponent<TransitionMeshesCache>();
        Make.Renderer(Make.Obj("Cube", floor.transform), front, GroundMaterial);
        TransitionFloorPrefab = Prefab(floor);

        GameObject ladder = new GameObject("Ladder");
        LadderObstacle ladderObstacle = ladder.AddComponent<LadderObstacle>();
        MeshRenderer ladderRenderer = Make.Renderer(Make.Obj("LadderMesh", ladder.transform), BlankMesh("Ladder"), GroundMaterial);
        Fields.Set(ladderObstacle, "meshRenderer", ladderRenderer);
        LadderPrefab = Prefab(ladder);

        GameObject trigger = new GameObject("PlayerEnteredNewTheme");
        trigger.AddComponent<PlayerEnteredNewTheme>();
        NewThemeTriggerPrefab = Prefab(trigger);
    }

    /// <summary>One random clip with one blank variant per sound key, then Save as the editor does.</summary>
    private static void MakeSounds()
    {
        Sounds = Asset<SoundList>("SoundListData");
        Sounds.clips = new List<SoundList.Clip>();
        foreach (string key in SoundKeys)
        {
            Sounds.clips.Add(new SoundList.Clip
            {
                name = key,
                key = key,
                options = new SoundOptions { random = true, throttle = 0f, delay = 0f },
                variants = new[] { BlankClip(key) },
                volumeScale = 1f
            });
        }

        Sounds.Save();
    }

    /// <summary>The nine pages TutorialScreen shows.</summary>
    private static void MakeTutorial()
    {
        string[,] pages =
        {
            { "Move", "Swipe left and right to change lanes." },
            { "Collect cubes", "Run into cubes to add them to your tower." },
            { "Walls", "A wall takes the bottom cube of your tower." },
            { "Pits", "A pit swallows cubes: keep your tower tall." },
            { "Ladders", "Climb a ladder to pass a wall for free." },
            { "Coins and chests", "Collect coins and chests to buy new skins." },
            { "Slow motion", "Pick up the clock to slow the time down." },
            { "Shovel", "Pick up the shovel to bury the pits ahead." },
            { "Ghost", "Ghost cubes make your tower invincible for a while." }
        };

        Tutorial = Asset<TutorialDataContainer>("TutorialData");
        Tutorial.tutorialData = new TutorialData[pages.GetLength(0)];
        for (int i = 0; i < Tutorial.tutorialData.Length; i++)
        {
            Tutorial.tutorialData[i] = new TutorialData
            {
                screenshot = BlankSprite("TutorialPage" + (i + 1)),
                tutorialHeader = pages[i, 0],
                tutorialDescription = pages[i, 1]
            };
        }
    }

    /// <summary>The "Master" mixer with its "OtherEffects" group, which SoundManager's sources use.</summary>
    private static void MakeMixer()
    {
        Master = Keep(new AudioMixer("OtherEffects") { name = "Master" });
    }
}
