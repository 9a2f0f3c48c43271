// The start's typed commands (click, drag, key, wait, show, quit): a finger, the back key and a look at the screen and the track.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Assets.Scripts.Core;
using Assets.Scripts.Level;
using Assets.Scripts.Obstacles;
using Assets.Scripts.Player;
using Assets.Scripts.Themes;
using Assets.Scripts.Tutorial;
using Assets.Scripts.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>Runs one typed command a call and returns what it prints; the program and the tests drive the game through it.</summary>
public static class Commands
{
    /// <summary>Length of one frame in unscaled seconds.</summary>
    public const float FrameTime = 1f / 30f;

    /// <summary>Rows of the track that `show` prints, the player's row included.</summary>
    public const int RowsShown = 12;

    /// <summary>Finger moves of a `drag`, one a frame.</summary>
    public const int DragSteps = 5;

    private const string Legend =
        "legend: . ground  , decoration  O pit (takes a cube)  = pit filled by a shovel  C cube (joins the tower)\n" +
        "        $ coin  H chest (opens with 10 cubes or more)  R rolling ball  T trap  S shovel  M slow motion (clock)\n" +
        "        G ghost bubble  # transition: a step of a hill (its wall takes a cube; a ladder does not)\n" +
        "        rows run from the farthest (top) to the player's row (+0); ^ marks the player's lane (0..8)\n";

    private const string Usage = "commands: click NAME, drag NAME DX, key Escape, wait SECONDS, show, quit\n";

    private static readonly Type[] ButtonTypes = { typeof(CommonButton), typeof(CommonToggle), typeof(InlayButton), typeof(WebLinkButton) };

    private static bool legendShown;

    /// <summary>Runs one command line and returns the text it printed (empty for a blank line).</summary>
    public static string Run(string line)
    {
        string text = (line ?? string.Empty).Trim();
        if (text.Length == 0)
        {
            return string.Empty;
        }

        int space = text.IndexOf(' ');
        string verb = (space < 0 ? text : text.Substring(0, space)).ToLowerInvariant();
        string rest = space < 0 ? string.Empty : text.Substring(space + 1).Trim();

        switch (verb)
        {
            case "click":
                return rest.Length == 0 ? "click needs a NAME\n" : Click(rest);
            case "drag":
            {
                int last = rest.LastIndexOf(' ');
                if (last < 0 || !TryNumber(rest.Substring(last + 1), out float dx))
                {
                    return "drag needs a NAME and a number of pixels, e.g. drag GameplayInput 120\n";
                }
                return Drag(rest.Substring(0, last).Trim(), dx);
            }
            case "key":
                return Key(rest);
            case "wait":
            {
                if (!TryNumber(rest, out float seconds) || seconds < 0f)
                {
                    return "wait needs a number of seconds, e.g. wait 2.5\n";
                }
                Wait(seconds);
                return string.Empty;
            }
            case "show":
                return Show();
            case "quit":
                EngineHost.Quit();
                return "quit\n";
            default:
                return "unknown command '" + verb + "'; " + Usage;
        }
    }

    /// <summary>Runs frames of 1/30 s until that much unscaled time has passed (or the game quit).</summary>
    public static void Wait(float seconds)
    {
        int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
        Frames(frames);
    }

    /// <summary>Runs that many frames of 1/30 s, stopping early if the game quit.</summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineHost.HasQuit; i++)
        {
            EngineHost.Frame(FrameTime);
        }
    }

    /// <summary>
    /// Presses the active button NAME as a finger does: pointer down to every enabled handler of
    /// the object, a frame, pointer up, a frame.
    /// </summary>
    public static string Click(string name)
    {
        GameObject target = FindTarget(name, go => ButtonTypes.Any(t => go.GetComponent(t) != null), "button", out string problem);
        if (target == null)
        {
            return problem;
        }

        Vector2 at = ScreenPoint(target);
        PointerEventData down = NewEvent(at, Vector2.zero);
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(down));
        Frames(1);

        PointerEventData up = NewEvent(at, Vector2.zero);
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(up));
        Frames(1);
        return "clicked " + name + "\n";
    }

    /// <summary>
    /// Drags a finger on the active object NAME: pointer down, then DragSteps moves whose deltas
    /// sum to dx pixels with a frame after each, then pointer up carrying the last delta.
    /// </summary>
    public static string Drag(string name, float dx)
    {
        GameObject target = FindTarget(name, go => go.GetComponents<IDragHandler>().Length > 0, "drag area", out string problem);
        if (target == null)
        {
            return problem;
        }

        Vector2 position = ScreenPoint(target);
        Send<IPointerDownHandler>(target, h => h.OnPointerDown(NewEvent(position, Vector2.zero)));
        Frames(1);

        Vector2 step = new Vector2(dx / DragSteps, 0f);
        for (int i = 0; i < DragSteps; i++)
        {
            position += step;
            PointerEventData move = NewEvent(position, step);
            Send<IDragHandler>(target, h => h.OnDrag(move));
            Frames(1);
        }

        PointerEventData up = NewEvent(position, step);
        Send<IPointerUpHandler>(target, h => h.OnPointerUp(up));
        Frames(1);
        return "dragged " + name + " by " + dx.ToString("0.#", CultureInfo.InvariantCulture) + " px\n";
    }

    /// <summary>Presses a key (the Android back key is Escape) for the next frame, then runs that frame.</summary>
    public static string Key(string keyName)
    {
        if (!Enum.TryParse(keyName, true, out KeyCode key))
        {
            return "unknown key '" + keyName + "' (e.g. key Escape)\n";
        }
        EngineHost.KeyDown(key);
        Frames(1);
        return "pressed " + key + "\n";
    }

    /// <summary>
    /// Prints the GUI state, the buttons and drag areas that can be pressed, the active labels and, during a run,
    /// distance, tower, lane and the rows of the track ahead.
    /// </summary>
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        GuiController gui = UnityEngine.Object.FindObjectOfType<GuiController>();
        if (gui == null)
        {
            s.Append("state: splash (scene 0)\n");
        }
        else
        {
            s.Append("state: ").Append(gui.GetCurrentState()).Append(GuiController.paused ? " (paused)" : string.Empty).Append('\n');
        }

        string blocked = FadeBlocks();
        List<string> buttons = new List<string>();
        foreach (GameObject go in ActiveButtons())
        {
            if (WhyNotPressable(go) == null && !buttons.Contains(go.name))
            {
                buttons.Add(go.name);
            }
        }
        s.Append("buttons: ");
        s.Append(blocked != null ? "none can be pressed: " + blocked : (buttons.Count == 0 ? "none" : string.Join(", ", buttons)));
        s.Append('\n');

        List<string> dragAreas = new List<string>();
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            if (go.GetComponents<IDragHandler>().Length > 0 && WhyNotPressable(go) == null && !dragAreas.Contains(go.name))
            {
                dragAreas.Add(go.name);
            }
        }
        if (blocked == null && dragAreas.Count > 0)
        {
            s.Append("drag areas: ").Append(string.Join(", ", dragAreas)).Append('\n');
        }

        s.Append("labels:\n");
        foreach (TMP_Text label in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
        {
            if (!label.enabled || string.IsNullOrEmpty(label.text))
            {
                continue;
            }
            string text = Regex.Replace(label.text, "<[^>]*>", string.Empty).Replace("\r", string.Empty).Replace("\n", " / ");
            s.Append("  ").Append(label.gameObject.name).Append(": ").Append(text).Append('\n');
        }

        if (gui != null)
        {
            AppendTutorial(s);
            AppendSkins(s);
            GuiState state = gui.GetCurrentState();
            if (GameController.move || state == GuiState.Gameplay || state == GuiState.Pause || state == GuiState.Gameover)
            {
                AppendRun(s);
            }
        }
        return s.ToString();
    }

    /// <summary>The tutorial step while a tutorial run goes on, and the saved played flag.</summary>
    private static void AppendTutorial(StringBuilder s)
    {
        int played = PlayerPrefs.GetInt(GameController.TutorialPlayedKey);
        TutorialController tutorial = UnityEngine.Object.FindObjectOfType<TutorialController>();
        if (tutorial != null && Fields.Get<bool>(tutorial, "subscridedToGameEvents"))
        {
            int index = Fields.Get<int>(tutorial, "currentTutorialIndex");
            ITutorialStep[] steps = Fields.Get<ITutorialStep[]>(tutorial, "tutorialSteps");
            string stepName = index < steps.Length ? steps[index].GetType().Name : "done";
            s.Append("tutorial: step ").Append(index + 1).Append(" of ").Append(steps.Length).Append(" (").Append(stepName).Append("), played ").Append(played).Append('\n');
        }
        else
        {
            s.Append("tutorial: not running, played ").Append(played).Append('\n');
        }
    }

    /// <summary>The profile GameDataManager holds, as loaded and saved.</summary>
    public static PlayerData SavedPlayerData()
    {
        return (PlayerData)Fields.Find(typeof(GameDataManager), "playerData").GetValue(null);
    }

    /// <summary>The profile's coins, owned and selected skins, and the skin the carousel shows.</summary>
    private static void AppendSkins(StringBuilder s)
    {
        PlayerData data = SavedPlayerData();
        if (data == null)
        {
            return;
        }
        s.Append("skins: selected ").Append(data.selectedSkin).Append(", owned ").Append(string.Join(" ", data.unlockedSkins));
        SkinScroller scroller = UnityEngine.Object.FindObjectOfType<SkinScroller>();
        SkinElement shown = scroller == null ? null : Fields.Get<SkinElement>(scroller, "currentSkinElement");
        if (shown != null)
        {
            s.Append(", shown ").Append(shown.skinType).Append(shown.locked ? " (locked)" : string.Empty);
        }
        s.Append(", coins ").Append(data.coinsCollected);
        s.Append(", theme ").Append(Fields.Get<StageType>(UnityEngine.Object.FindObjectOfType<ThemesPool>(), "currentTheme")).Append('\n');
    }

    /// <summary>Distance, tower height, lane, speed, and the rows ahead from the player map linker's chunk.</summary>
    private static void AppendRun(StringBuilder s)
    {
        LevelMover mover = UnityEngine.Object.FindObjectOfType<LevelMover>();
        PlayerMapLinker linker = UnityEngine.Object.FindObjectOfType<PlayerMapLinker>();
        if (mover == null || linker == null)
        {
            return;
        }

        int lane = Fields.Get<int>(linker, "playerX");
        s.Append("run: distance ").Append(Mathf.RoundToInt(mover.GetPassedDistance()));
        s.Append(", tower ").Append(PlayerTowerController.GetCubesCount());
        s.Append(", lane ").Append(lane);
        s.Append(", level ").Append(mover.worldLevelHeight);
        s.Append(", speed ").Append(LevelMover.forwardSpeed.ToString("0.0", CultureInfo.InvariantCulture));
        s.Append(", time scale ").Append(Time.timeScale.ToString("0.00", CultureInfo.InvariantCulture));
        s.Append(GameController.move ? string.Empty : ", stopped").Append('\n');

        ChunkMap current = Fields.Get<ChunkMap>(linker, "currentChunkMap");
        if (current == null)
        {
            s.Append("rows ahead: no chunk yet\n");
            return;
        }

        if (!legendShown)
        {
            legendShown = true;
            s.Append(Legend);
        }

        List<string> rows = TrackRows(current, Fields.Get<ChunkMap[]>(linker, "chunkMaps"));
        int first = Fields.Get<int>(linker, "playerZ") - Fields.Get<int>(linker, "passedChunksDepth");
        s.Append("rows ahead:\n");
        for (int k = RowsShown - 1; k >= 0; k--)
        {
            int index = first + k;
            string row = index >= 0 && index < rows.Count ? rows[index] : "  (not generated yet)";
            s.Append('+').Append(k.ToString(CultureInfo.InvariantCulture).PadRight(3)).Append('|').Append(row).Append('\n');
        }
        s.Append(new string(' ', 5 + Mathf.Clamp(lane, 0, ChunkGenerator.ChunkWidth - 1))).Append("^\n");
    }

    /// <summary>
    /// The rows of the current chunk from its row 0, then for each chunk ahead (by position) its
    /// transition rows and its own rows, as the map linker walks them.
    /// </summary>
    private static List<string> TrackRows(ChunkMap current, ChunkMap[] chunkMaps)
    {
        List<string> rows = new List<string>();
        AddChunkRows(rows, current);

        float z = current.transform.localPosition.z;
        IEnumerable<ChunkMap> ahead = (chunkMaps ?? new ChunkMap[0])
            .Where(c => c != null && c != current && c.transform.localPosition.z >= z + 1f)
            .OrderBy(c => c.transform.localPosition.z);
        foreach (ChunkMap chunk in ahead)
        {
            for (int i = 0; i < chunk.chunkTransitionDepth; i++)
            {
                rows.Add(new string('#', ChunkGenerator.ChunkWidth));
            }
            AddChunkRows(rows, chunk);
        }
        return rows;
    }

    private static void AddChunkRows(List<string> rows, ChunkMap chunk)
    {
        int depth = Math.Min(chunk.chunkDepth, chunk.cellMap.GetLength(1));
        for (int z = 0; z < depth; z++)
        {
            char[] row = new char[ChunkGenerator.ChunkWidth];
            for (int x = 0; x < ChunkGenerator.ChunkWidth; x++)
            {
                row[x] = CellChar(chunk.cellMap[x, z], chunk.transform);
            }
            rows.Add(new string(row));
        }
    }

    /// <summary>One character a cell; a picked-up item (its object gone from the chunk) shows as ground.</summary>
    private static char CellChar(Cell cell, Transform chunk)
    {
        if (cell == null)
        {
            return '.';
        }

        GameObject go = cell.gameObject;
        bool taken = go != null && (!go.activeInHierarchy || go.transform.parent != chunk);
        switch (cell.cellType)
        {
            case CellType.Clear:
                return '.';
            case CellType.TopStuff:
                return ',';
            case CellType.Pit:
            {
                PitObstacleController pit = go != null ? go.GetComponent<PitObstacleController>() : null;
                return pit != null && Fields.Get<bool>(pit, "buried") ? '=' : 'O';
            }
            case CellType.Coin:
                return taken ? '.' : '$';
            case CellType.Chest:
                return taken ? '.' : 'H';
            case CellType.Cube:
                return taken ? '.' : 'C';
            case CellType.RollingObstacle:
                return 'R';
            case CellType.TrapObstacle:
                return 'T';
            case CellType.ShovelBonus:
                return taken ? '.' : 'S';
            case CellType.SlowMotionBonus:
                return taken ? '.' : 'M';
            case CellType.GhostBonus:
                return taken ? '.' : 'G';
            default:
                return '?';
        }
    }

    /// <summary>
    /// The active object NAME that passes the test, or null with the reason in problem: none of
    /// that name, none active, or one a finger cannot reach now.
    /// </summary>
    private static GameObject FindTarget(string name, Func<GameObject, bool> fits, string what, out string problem)
    {
        List<GameObject> named = AllObjects().Where(go => go.name == name && fits(go)).ToList();
        if (named.Count == 0)
        {
            problem = "there is no " + what + " named " + name + "\n";
            return null;
        }

        GameObject active = named.FirstOrDefault(go => go.activeInHierarchy);
        if (active == null)
        {
            problem = name + " cannot be pressed: it is not active (not on the screen)\n";
            return null;
        }

        string blocked = FadeBlocks() ?? WhyNotPressable(active);
        if (blocked != null)
        {
            problem = name + " cannot be pressed: " + blocked + "\n";
            return null;
        }

        problem = null;
        return active;
    }

    /// <summary>
    /// Why a finger cannot reach the object, or null: its handlers are all disabled, or it has
    /// graphics and none of them takes taps (raycastTarget off), as Unity's raycaster would skip it.
    /// </summary>
    private static string WhyNotPressable(GameObject go)
    {
        if (!go.GetComponents<MonoBehaviour>().Any(b => b.enabled && (b is IPointerDownHandler || b is IPointerUpHandler || b is IDragHandler)))
        {
            return "its button is disabled";
        }

        Graphic[] graphics = go.GetComponentsInChildren<Graphic>();
        if (graphics.Length > 0 && !graphics.Any(g => g.enabled && g.raycastTarget))
        {
            return "it does not take taps now (raycastTarget off)";
        }
        return null;
    }

    /// <summary>The GUI's full-screen fade image blocks every tap while it takes raycasts (during a screen change).</summary>
    private static string FadeBlocks()
    {
        GuiController gui = UnityEngine.Object.FindObjectOfType<GuiController>();
        if (gui == null)
        {
            return null;
        }

        Image fade = Fields.Get<Image>(gui, "transitionFade");
        if (fade != null && fade.gameObject.activeInHierarchy && fade.enabled && fade.raycastTarget)
        {
            return "the screen is fading (the fade image takes the taps)";
        }
        return null;
    }

    /// <summary>Active objects carrying one of the game's button components.</summary>
    private static IEnumerable<GameObject> ActiveButtons()
    {
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            if (ButtonTypes.Any(t => go.GetComponent(t) != null))
            {
                yield return go;
            }
        }
    }

    /// <summary>Every scene object, inactive ones too: the trees under the roots of the active objects.</summary>
    private static List<GameObject> AllObjects()
    {
        HashSet<Transform> roots = new HashSet<Transform>();
        foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
        {
            Transform root = go.transform;
            while (root.parent != null)
            {
                root = root.parent;
            }
            roots.Add(root);
        }

        List<GameObject> all = new List<GameObject>();
        foreach (Transform root in roots)
        {
            Collect(root, all);
        }
        return all;
    }

    private static void Collect(Transform t, List<GameObject> all)
    {
        all.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++)
        {
            Collect(t.GetChild(i), all);
        }
    }

    /// <summary>Calls the handler on every enabled component of the object that has it, as the event system does; an exception is logged, not thrown.</summary>
    private static void Send<T>(GameObject go, Action<T> call) where T : class
    {
        foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
        {
            if (behaviour.enabled && behaviour is T handler)
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    private static PointerEventData NewEvent(Vector2 position, Vector2 delta)
    {
        return new PointerEventData(EventSystem.current) { position = position, delta = delta };
    }

    /// <summary>Where the finger goes down: the object's position, taken as screen pixels.</summary>
    private static Vector2 ScreenPoint(GameObject go)
    {
        Vector3 p = go.transform.position;
        return new Vector2(p.x, p.y);
    }

    private static bool TryNumber(string text, out float value)
    {
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }
}
