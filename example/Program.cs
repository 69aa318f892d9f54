// The start: builds what the game's scene and prefab files hold (art is blank), then plays the
// commands typed on standard input. dotnet run --project example -- game|generator [seed]
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds either the board builder's scene or the whole game from code, then drives it with one
/// command per input line. The static fields link the build steps to the commands.
/// </summary>
public static class Program
{
    /// <summary>
    /// assets is the inactive root that holds every prefab and level board, and MakeBuilder sets
    /// it. canvas is the UI root that MakeCameraAndEvents makes and show walks, so it must exist
    /// before any show command.
    /// </summary>
    static GameObject assets, canvas;

    public static void Main(string[] args)
    {
        // Invariant culture makes float.Parse in commands, Convert.ChangeType in call and the 0.00
        // formats in show use a dot, whatever the machine's locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // The seed is set before anything is built because Boards shuffles each board as it builds
        // it. A seed that is not a number throws here, outside the command loop's catch.
        if (args.Length > 1)
            Random.InitState(int.Parse(args[1]));
        // Any first argument but generator, or none at all, builds the game.
        if (args.Length > 0 && args[0] == "generator")
            BuildGenerator();
        else
            BuildGame();
        Host.Frame();

        string line;
        // Reads until standard input ends, taking each line as one command.
        while ((line = System.Console.ReadLine()) != null)
        {
            // A failing command prints an error, and the loop goes on with the next line.
            try
            {
                Command(line);
            }
            catch (System.Exception e)
            {
                // Methods run through reflection in call throw a TargetInvocationException that
                // wraps the real exception, so the inner message is printed when there is one.
                System.Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }

    static GameObject Make(string name, GameObject parent)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root. With worldPositionStays false, a
        // child starts at its parent's local origin.
        if (parent)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    // The prefabs (under an inactive root) and a board builder with them under root.
    static Generator MakeBuilder(GameObject root)
    {
        assets = Make("Assets", null);
        // In Unity an inactive parent makes all its children inactive in the hierarchy, and
        // FindObjectOfType skips those, so Boards finds the board just generated rather than the
        // Tile prefab.
        assets.SetActive(false);

        GameObject tile = Make("Tile", assets);
        tile.tag = "tile";
        tile.AddComponent<SpriteRenderer>();
        // 3.77 is the tile's width, and the slots below sit at half of it, 1.885, so they lie on
        // the tile's edges.
        tile.AddComponent<BoxCollider2D>().size = new Vector2(3.77f, 3.77f);
        Tile tileScript = tile.AddComponent<Tile>();
        tileScript.slots = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject slot = Make("Slot", tile);
            slot.tag = "slot";
            slot.AddComponent<SlotElement>();
            // Slot i goes to the top, right, bottom and left side for i = 0 to 3. For example, i =
            // 1 sits at (1.885, 0) turned -90 degrees, so each slot faces out from the centre;
            // Describe prints the sides in this order.
            slot.transform.localPosition = new Vector3(new[] { 0, 1.885f, 0, -1.885f }[i], new[] { 1.885f, 0, -1.885f, 0 }[i], 0);
            slot.transform.localRotation = Quaternion.Euler(0, 0, -90 * i);
            // The link is made before any half is added, so it is child 0 of the slot.
            // Tile.checkStates and Describe take child 0 as the link and child 1 as the half.
            Make("Link", slot).AddComponent<SpriteRenderer>();
            tileScript.slots[i] = slot.transform;
        }

        Generator generator = Make("Generator", root).AddComponent<Generator>();
        generator.TileArray = new[] { tile };
        generator.TileContainerPrefab = Make("Board", assets);
        generator.iWidth = Make("Width", root).AddComponent<InputField>();
        generator.iHeight = Make("Height", root).AddComponent<InputField>();
        generator.iWidth.text = generator.iHeight.text = "3";

        foreach (string colour in new[] { "Red", "Green", "Blue" })
        {
            GameObject half = Make(colour, assets);
            half.tag = colour;
            half.layer = 9;
            half.AddComponent<SpriteRenderer>();
            half.AddComponent<BoxCollider2D>();
            // The number label is the half's only child, which Tile.Turn turns back so the number
            // stays upright.
            half.AddComponent<Shape>().number = Make("Number", half).AddComponent<SpriteRenderer>();
            generator.TileElementList.Add(new Generator.TileElement { name = colour, active = true, shape = half });
        }

        // The colours follow the same order as the elements above: red, green, blue.
        Make("ColorGenerator", root).AddComponent<ColorGenerator>().selectedColorMap =
            new[] { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1) };
        return generator;
    }

    // Each board is built, shuffled and kept as a level prefab, as a designer does.
    static GameObject[] Boards(Generator generator, params int[] sizes)
    {
        // sizes is read as width, height pairs. For example, 2, 2, 3, 2, 3, 3 gives three boards,
        // 2x2, 3x2 and 3x3; an odd last value is dropped by the integer division.
        var boards = new GameObject[sizes.Length / 2];
        for (int i = 0; i < boards.Length; i++)
        {
            generator.iWidth.text = sizes[2 * i].ToString();
            generator.iHeight.text = sizes[2 * i + 1].ToString();
            generator.Generate();
            generator.Shuffle();
            // The board is found through any Tile's parent, so only one generated board may be
            // active at a time. The DestroyImmediate below keeps that true.
            GameObject built = Object.FindObjectOfType<Tile>().transform.parent.gameObject;
            // The copy keeps the shuffled layout, so levels start unsolved.
            boards[i] = Object.Instantiate(built);
            // Setting parent keeps the world position, and under the inactive assets root the copy
            // becomes inactive too.
            boards[i].transform.parent = assets.transform;
            // DestroyImmediate is used rather than Destroy, which in Unity waits until the frame
            // ends, so the next pass's FindObjectOfType cannot hit this board.
            Object.DestroyImmediate(built);
        }
        return boards;
    }

    static void MakeCameraAndEvents()
    {
        Make("Main Camera", null).AddComponent<Camera>();
        Make("EventSystem", null).AddComponent<EventSystem>();
        canvas = Make("Canvas", null);
    }

    public static void BuildGenerator()
    {
        // The canvas must exist before MakeBuilder so the Width and Height fields land under it,
        // where show lists them.
        MakeCameraAndEvents();
        MakeBuilder(canvas);
    }

    public static void BuildGame()
    {
        // This is a throwaway root. The Generator, its input fields and the ColorGenerator are
        // destroyed with it at the end of the build, while the prefabs and boards under assets
        // stay.
        GameObject builder = Make("Builder", null);
        Generator generator = MakeBuilder(builder);
        GameObject[] mode1 = Boards(generator, 2, 2, 3, 2, 3, 3);
        GameObject[] mode2 = Boards(generator, 2, 2, 3, 3);
        GameObject[] tutorials = Boards(generator, 1, 2, 2, 2);
        for (int i = 0; i < 2; i++)
        {
            // Each tutorial board gets its own button, with a tile-sized collider around world
            // point (0, -3). Only the first board's button starts active.
            GameObject button = Make("NextButton", tutorials[i]);
            button.transform.position = new Vector3(0, -3, 0);
            button.AddComponent<BoxCollider2D>().size = new Vector2(3.77f, 3.77f);
            button.AddComponent<TutorialNextButton>();
            button.SetActive(i == 0);
            tutorials[i].AddComponent<TutorialPanel>().tutorialButton = button;
        }
        Object.DestroyImmediate(builder);

        MakeCameraAndEvents();
        GameObject levels = Make("LevelsPanel", canvas);
        GameObject game = Make("GamePanel", canvas);
        GameObject completed = Make("CompletedPanel", canvas);
        GameObject shop = Make("ShopPanel", canvas);

        GameObject item = Make("LevelItem", assets);
        LevelButton entry = item.AddComponent<LevelButton>();
        entry.title = Make("Title", item).AddComponent<Text>();
        entry.lockIcon = Make("Lock", item);
        entry.starImages = Stars(item);

        GameController controller = Make("GameController", null).AddComponent<GameController>();
        // gameMode becomes part of the per-mode PlayerPrefs keys, for example lastLevel_mode1.
        controller.gameMode = "mode1";
        controller.totalScoreText = Make("Total", canvas).AddComponent<Text>();
        controller.levelNo = Make("Level", game).AddComponent<Text>();
        controller.extraHintsText = Make("Hints", game).AddComponent<Text>();
        controller.hintButton = Make("HintButton", game).AddComponent<Button>();
        controller.scoreText = Make("Score", completed).AddComponent<Text>();
        controller.starImageArray = Stars(completed);
        controller.tutorialArray = tutorials;
        // levelArray starts as the mode 1 boards, and LevelButton.openLevel instantiates
        // levelArray[levelIndex].
        controller.levelArray = controller.mode1LevelPrefabArray = mode1;
        controller.mode2LevelPrefabArray = mode2;
        controller.levelListItemPrefab = item;
        controller.levelListPanel = Make("LevelList", levels);

        MenuController menu = Make("MenuController", null).AddComponent<MenuController>();
        menu.levelsPanel = levels;
        menu.gamePanel = game;
        menu.levelCompletedPanel = completed;
        menu.shopPanel = shop;
        // All panels start hidden. MenuController.Start opens the game panel with the first
        // tutorial for a new player, and the other panels wait for calls.
        foreach (GameObject panel in new[] { levels, game, completed, shop })
            panel.SetActive(false);

        GameObject sounds = Make("AudioManager", null);
        AudioManager audio = sounds.AddComponent<AudioManager>();
        audio.winSound = Make("WinSound", sounds).AddComponent<AudioSource>();
        audio.moveSound = Make("MoveSound", sounds).AddComponent<AudioSource>();
        audio.lockedSound = Make("LockedSound", sounds).AddComponent<AudioSource>();

        // Social.ReportScore here never succeeds, so ReportScore only logs Score not reported.
        Make("LeaderboardManager", null).AddComponent<LeaderboardManager>().leaderboardId = "total_score";
    }

    /// <summary>
    /// The stars are Star1 to Star3 in order, so index i stands for i + 1 stars.
    /// LevelButton.refreshButton enables only the one at stars - 1.
    /// </summary>
    static Image[] Stars(GameObject parent) =>
        Enumerable.Range(1, 3).Select(i => Make("Star" + i, parent).AddComponent<Image>()).ToArray();

    public static void Command(string line)
    {
        // Empty entries are dropped, so repeated spaces do not shift the arguments. A blank line
        // leaves w empty, and case null skips it.
        string[] w = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // A missing argument throws IndexOutOfRangeException and a non-number throws
        // FormatException; Main's loop prints either one.
        float F(int i) => float.Parse(w[i]);
        switch (w.FirstOrDefault())
        {
            case "click":
                // The press and the release run as separate frames at the same point.
                Mouse(F(1), F(2), true);
                Mouse(F(1), F(2), false);
                break;
            case "drag":
                // The press at the start, a held move to the end and the release there take three
                // frames. For example, drag 0 0 3.77 0 picks up at (0, 0) and lets go one tile
                // width to the right, in world units, since this camera maps screen to world one
                // to one.
                Mouse(F(1), F(2), true);
                Mouse(F(3), F(4), true);
                Mouse(F(3), F(4), false);
                break;
            case "call":
                // Takes the first component whose class name is w[1]. Every parameter of method
                // w[2] is converted from the single word w[3]: call MenuController
                // setNumbersToggle true passes true, and a method with no parameters ignores w[3].
                Component target = Object.FindObjectsOfType(typeof(Component)).Cast<Component>().First(c => c.GetType().Name == w[1]);
                MethodInfo method = target.GetType().GetMethod(w[2]);
                method.Invoke(target, method.GetParameters().Select(p => System.Convert.ChangeType(w[3], p.ParameterType)).ToArray());
                Host.Frame();
                break;
            // Level numbers are 1-based and levelIndex is 0-based, so level 1 opens the button
            // whose levelIndex is 0. With no such button, First throws and the error is printed.
            case "level":
                ((LevelButton[])Object.FindObjectsOfType(typeof(LevelButton))).First(b => b.levelIndex == int.Parse(w[1]) - 1).openLevel();
                Host.Frame();
                break;
            // The words after the field name are joined with single spaces, so type Width 4 sets
            // the Width field to 4; no frame runs.
            case "type":
                ((InputField[])Object.FindObjectsOfType(typeof(InputField))).First(f => f.gameObject.name == w[1]).text = string.Join(" ", w.Skip(2));
                break;
            case "wait":
                for (int i = 0; i < int.Parse(w[1]); i++)
                    Host.Frame();
                break;
            case "show":
                Show(canvas.transform, "");
                // Tiles print in the numeric order of their names, which must parse as integers.
                foreach (GameObject tile in GameObject.FindGameObjectsWithTag("tile").OrderBy(t => int.Parse(t.name)))
                    System.Console.WriteLine(Describe(tile));
                foreach (TutorialNextButton next in Object.FindObjectsOfType(typeof(TutorialNextButton)))
                    System.Console.WriteLine("tutorial button at {0:0.00} {1:0.00}", next.transform.position.x, next.transform.position.y);
                break;
            case null:
                break;
            default:
                System.Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    /// <summary>
    /// Each mouse change gets its own Host.Frame call.
    /// </summary>
    static void Mouse(float x, float y, bool held)
    {
        Host.SetMouse(new Vector3(x, y, 0), held);
        Host.Frame();
    }

    // Active UI objects (hidden images left out) with their texts, one indent a level.
    static void Show(Transform parent, string indent)
    {
        // Walks depth first in child order. An inactive object, or one whose Image is disabled, is
        // skipped along with everything under it, so of a level item's stars only the one
        // refreshButton enabled shows.
        for (int i = 0; i < parent.childCount; i++)
        {
            GameObject go = parent.GetChild(i).gameObject;
            if (!go.activeInHierarchy || go.GetComponent<Image>()?.enabled == false)
                continue;
            // Text wins over InputField, and an object with neither prints its name alone.
            string text = go.GetComponent<Text>()?.text ?? go.GetComponent<InputField>()?.text;
            System.Console.WriteLine(indent + go.name + (text != null ? ": " + text : ""));
            Show(go.transform, indent + "  ");
        }
    }

    // A tile: its spot, turn, each side's colour (capital: link shown; -: no half), numbers shown.
    static string Describe(GameObject tile)
    {
        Transform t = tile.transform;
        // Sides follow slot order, top, right, bottom, left, in the tile's own frame. For example,
        // RG-b means red with its link at the top, green with its link at the right, no half at
        // the bottom, and blue with its link hidden at the left.
        string sides = string.Concat(tile.GetComponent<Tile>().slots.Select(s => s.childCount < 2 ? "-"
            : s.GetChild(0).GetComponent<SpriteRenderer>().enabled ? s.GetChild(1).gameObject.name.Substring(0, 1)
            : s.GetChild(1).gameObject.name.Substring(0, 1).ToLower()));
        bool numbers = tile.GetComponent<Tile>().slots.Any(s => s.childCount > 1 && s.GetChild(1).GetComponent<Shape>().number.enabled);
        // The point tests skip a disabled collider, so a locked tile cannot be picked up.
        bool locked = !tile.GetComponent<BoxCollider2D>().enabled;
        // activeTile is set when a tile is pressed; the null test covers the builder scene, which
        // has no GameController.
        bool selected = GameController.instance != null && GameController.instance.activeTile == tile;
        // Rounding and then taking % 360 turns an angle that rounds to 360 into 0. A tile turned
        // once with RotateRight reads rot 270 by Unity's rotation convention.
        return string.Format("tile {0} at {1:0.00} {2:0.00} rot {3:0} sides {4}{5}{6}{7}", tile.name, t.position.x, t.position.y,
            System.Math.Round(t.rotation.eulerAngles.z) % 360, sides, numbers ? " numbers" : "", locked ? " locked" : "", selected ? " selected" : "");
    }
}
