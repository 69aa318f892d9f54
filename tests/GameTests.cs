/*
 * Drives the game and board-builder scenes that Program builds, using the text commands
 * Program.Command takes, and checks the saved preferences, UI, tiles and logged lines that result.
 * Each test first ends the previous world with Host.Clear, redirects Console output into its own
 * StringWriter so Count can tally logged lines, seeds Random with 1, builds the scene and runs one
 * frame. Tests must not run in parallel, because Host, PlayerPrefs and GameController.instance and
 * MenuController.instance are static state shared by all of them. Tiles are read back by the
 * "tile" tag and sorted by their numeric names, and the small helpers chain the usual steps of
 * opening a level, touching the board, putting every tile in place and tapping empty space.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game and the board builder in the scenes the example builds, played through its commands.
public class GameTests
{
    /// <summary>
    /// Holds everything the game writes to Console during one test; Launch points output here and
    /// Count searches it.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    static GameController controller => GameController.instance;
    static MenuController menu => MenuController.instance;
    /// <summary>
    /// The active level-completed panel is the only sign of a win these tests read.
    /// </summary>
    static bool Won => menu.levelCompletedPanel.activeSelf;

    /// <summary>
    /// Only active objects are found, so the tiles of a closed level drop out. Sorting parses the
    /// names as numbers, so "2" comes before "10", unlike string order. int.Parse throws if a
    /// tile's name is not a whole number.
    /// </summary>
    static Tile[] Tiles => GameObject.FindGameObjectsWithTag("tile").Select(g => g.GetComponent<Tile>()).OrderBy(t => int.Parse(t.gameObject.name)).ToArray();
    /// <summary>
    /// FindObjectsOfType builds an array of exactly the type asked for, so the cast to
    /// LevelButton[] holds. Sorting by levelIndex makes Buttons[0] the first level.
    /// </summary>
    static LevelButton[] Buttons => ((LevelButton[])Object.FindObjectsOfType(typeof(LevelButton))).OrderBy(b => b.levelIndex).ToArray();
    /// <summary>
    /// The link sprite sits on a slot's first child; the tests find the half with its number on the
    /// second child.
    /// </summary>
    static SpriteRenderer Link(Transform slot) => slot.GetChild(0).GetComponent<SpriteRenderer>();
    /// <summary>
    /// Gives a tile's world x and y in the form that the click and drag commands take, for example
    /// "1.5 -2". Launch sets the invariant culture, so the decimal separator is always a dot.
    /// </summary>
    static string At(Tile tile) => tile.transform.position.x + " " + tile.transform.position.y;
    /// <summary>
    /// Splitting on the text gives one more piece than there are matches: "a x b x" split on "x"
    /// gives three pieces, so the count is two.
    /// </summary>
    int Count(string line) => log.ToString().Split(line).Length - 1;

    void Start(System.Action save = null)
    {
        // Saved preferences are wiped before the optional step writes them, so the game sees only
        // what that step sets.
        PlayerPrefs.DeleteAll();
        save?.Invoke();
        Launch(Program.BuildGame);
    }

    void Launch(System.Action build)
    {
        // Ends the previous test's objects, coroutines and mouse state before anything new is
        // built.
        Host.Clear();
        // Fixes number formatting, such as the "1,600" score text and the coordinates that At
        // produces.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        System.Console.SetOut(log);
        // The same seed each run makes random draws, for example shuffles, repeat between runs.
        Random.InitState(1);
        build();
        // One frame runs Start on every enabled behaviour that the build created.
        Host.Frame();
    }

    /// <summary>
    /// Sets the player as played before, migrated and at first-time count 0. A test then opens the
    /// level list, not the tutorial that a bare Start shows, and no old keys are migrated.
    /// </summary>
    static void Returning()
    {
        PlayerPrefManager.setPlayedBefore();
        PlayerPrefManager.setMigratedBefore();
        PlayerPrefManager.setFirstTimeCount(0);
    }

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
            Program.Command(command);
    }

    /// <summary>
    /// Levels are numbered from 1 here: Open("mode1", 1) plays currentLevelIndex 0, and its score
    /// is saved as level 0.
    /// </summary>
    static void Open(string mode, int level) => Run("call MenuController openLevels " + mode, "level " + level);

    // Taps the first tile, and lets the check that starts run: the player has touched the board.
    static void Select() => Run("click " + At(Tiles[0]), "wait 1");

    /// <summary>
    /// Sets the transforms directly rather than through drag commands. The tests treat each tile at
    /// its originalPosition with no rotation as the solved board.
    /// </summary>
    static void Place()
    {
        foreach (Tile tile in Tiles)
        {
            tile.transform.position = tile.originalPosition;
            tile.transform.rotation = Quaternion.identity;
            tile.updateCurrentPos();
        }
    }

    /// <summary>
    /// Taps (9, 9), where the drag test shows no tile lies, then waits 20 for the check that
    /// follows.
    /// </summary>
    static void Check() => Run("click 9 9", "wait 20");

    [Fact]
    public void FirstStartGivesFiveHintsOnceAndOpensTheTutorial()
    {
        Start();
        Assert.Contains("Failed to connect store", log.ToString());
        Assert.Equal("5", controller.extraHintsText.text);
        Assert.Equal("0", controller.totalScoreText.text);
        Assert.NotNull(controller.currentLevelPrefab.GetComponent<TutorialPanel>());
        Assert.True(menu.gamePanel.activeSelf);
        Assert.Equal(2, Tiles.Length);

        // Launching again without wiping preferences must still show 5, so the first-start hints
        // are given only once.
        Launch(Program.BuildGame);
        Assert.Equal("5", controller.extraHintsText.text);
    }

    [Fact]
    public void ReturningPlayersSaveMovesToModeOneKeys()
    {
        Start(() =>
        {
            PlayerPrefManager.setPlayedBefore();
            PlayerPrefs.SetInt("lastLevel", 2);
            PlayerPrefs.SetInt("levelScore_0", 160);
            PlayerPrefs.SetInt("levelStarCount_0", 3);
            PlayerPrefs.SetInt("levelStarCount_1", 1);
            PlayerPrefManager.setTotalScore(1600);
        });
        // The old keys without a mode are moved to their mode1 names and the old ones deleted,
        // because the player has played before but is not yet migrated.
        Assert.Equal(2, PlayerPrefs.GetInt("lastLevel_mode1"));
        Assert.False(PlayerPrefs.HasKey("lastLevel"));
        Assert.Equal(160, PlayerPrefs.GetInt("levelScore_mode1_0"));
        Assert.Equal(3, PlayerPrefs.GetInt("levelStarCount_mode1_0"));
        Assert.False(PlayerPrefs.HasKey("levelScore_0"));
        // A star count whose level has no saved score stays under its old key.
        Assert.True(PlayerPrefs.HasKey("levelStarCount_1"));
        Assert.False(PlayerPrefs.HasKey("levelStarCount_mode1_1"));
        Assert.True(PlayerPrefManager.getMigratedBefore());
        // 1600 is shown with a thousands separator under the invariant culture: "1,600".
        Assert.Equal("1,600", controller.totalScoreText.text);
    }

    [Fact]
    public void TutorialTakesTwoStepsThenLeadsToTheLevels()
    {
        Start();
        Select();
        Place();
        // The first tutorial step waits 40, twice Check's 20, and then a second board of four
        // tiles is up.
        Run("click 9 9", "wait 40");
        Assert.Equal(4, Tiles.Length);
        GameObject button = controller.currentLevelPrefab.GetComponent<TutorialPanel>().tutorialButton;
        Assert.False(button.activeSelf);

        Select();
        Place();
        Check();
        Assert.True(button.activeSelf);
        // The tap at (0, -3) falls on the shown button. After it, the first-time count is 0, the
        // level list replaces the game panel and no tiles are left.
        Run("click 0 -3");
        Assert.Equal(0, PlayerPrefManager.getFirstTimeCount());
        Assert.True(menu.levelsPanel.activeSelf);
        Assert.False(menu.gamePanel.activeSelf);
        Assert.Empty(Tiles);
    }

    [Fact]
    public void LevelMapShowsEachModesTitlesLocksAndStars()
    {
        Start(() =>
        {
            Returning();
            PlayerPrefs.SetInt("lastLevel_mode1", 1);
            PlayerPrefs.SetInt("levelStarCount_mode1_0", 2);
        });
        Run("call MenuController openLevels mode1");
        Assert.Equal(new[] { "1", "2", "3" }, Buttons.Select(b => b.title.text));
        // Setting lastLevel_mode1 to 1 leaves the first two buttons open, so the saved value acts
        // as the 0-based index of the furthest open level.
        Assert.Equal(new[] { false, false, true }, Buttons.Select(b => b.lockIcon.activeSelf));
        // A star count lights a single image, the one at index count minus one: 2 stars light only
        // starImages[1].
        Assert.Equal(new[] { false, true, false }, Buttons[0].starImages.Select(i => i.enabled));
        Assert.DoesNotContain(Buttons[1].starImages, i => i.enabled);

        Run("call MenuController openLevels mode2");
        // Mode two has no progress saved, so only the first of its two levels is open.
        Assert.Equal(new[] { false, true }, Buttons.Select(b => b.lockIcon.activeSelf));
    }

    [Fact]
    public void OpeningALockedLevelOnlyPlaysTheLockedSound()
    {
        Start(Returning);
        Open("mode1", 2);
        Assert.Equal(1, Count("Sound: LockedSound"));
        Assert.Empty(Tiles);

        Run("level 1");
        // Level 1 opens at once after the refused level 2, with its four tiles and its number
        // shown.
        Assert.Equal(4, Tiles.Length);
        Assert.Equal("1", controller.levelNo.text);
        Assert.True(menu.gamePanel.activeSelf);
    }

    [Fact]
    public void DraggingOntoATileSwapsThemAndOntoNothingGoesBack()
    {
        Start(Returning);
        Open("mode1", 1);
        Tile a = Tiles[0], b = Tiles[1];
        Vector3 spotA = a.transform.position, spotB = b.transform.position;
        // Dragging a onto b's spot makes the two tiles trade places.
        Run("drag " + At(a) + " " + At(b));
        Assert.True(a.transform.position == spotB && b.transform.position == spotA);

        // Dropping on (9, 9), where there is no tile, sends a back to the spot it was dragged
        // from, which is now spotB.
        Run("drag " + At(a) + " 9 9");
        Assert.True(a.transform.position == spotB);
    }

    [Fact]
    public void RotatingTurnsTheSelectedTileAndKeepsItsNumbersUpright()
    {
        Start(Returning);
        Open("mode1", 1);
        Tile tile = Tiles[0];
        Quaternion before = tile.transform.rotation;
        Select();
        Run("call GameController RotateRight");
        // RotateRight multiplies the rotation by a -90 degree turn about z, and the RotateLeft
        // below undoes it exactly.
        Assert.True(tile.transform.rotation == before * Quaternion.Euler(0, 0, -90));
        // On every slot, the object at GetChild(1).GetChild(0) must keep the world rotation
        // identity while its tile turns.
        Assert.All(tile.slots, s => Assert.True(s.GetChild(1).GetChild(0).rotation == Quaternion.identity));
        Assert.Equal(1, Count("Sound: MoveSound"));

        Run("call GameController RotateLeft");
        Assert.True(tile.transform.rotation == before);
    }

    [Fact]
    public void TappingEmptySpaceChecksOnlyOnceTheBoardWasTouched()
    {
        Start(Returning);
        Open("mode1", 1);
        Place();
        // Select was never called, so the board counts as untouched and a tap on empty space with
        // every tile placed does not win.
        Check();
        Assert.False(Won);

        Run("call GameController RestartLevel");
        Select();
        // The mouse is held on empty space through the wait and then clicked; the board touched by
        // Select still lets the later Check win.
        Host.SetMouse(new Vector3(9, 9, 0), true);
        Run("wait 20", "click 9 9");
        Place();
        Check();
        Assert.True(Won);
        // Three stars show as the third image, index 2.
        Assert.True(controller.starImageArray[2].enabled);
    }

    [Fact]
    public void ModeOneTileIsGoodOnlyOnItsSpotAndUprightAndAllMustBe()
    {
        Start(Returning);
        Open("mode1", 1);
        Select();
        Place();
        Tile a = Tiles[0], b = Tiles[1];
        // Turning a by 90 degrees leaves it on its spot but not upright, so a alone is not good.
        a.transform.Rotate(Vector3.back, 90);
        Check();
        Assert.False(a.good);
        Assert.True(b.good);
        Assert.False(Won);

        a.transform.rotation = Quaternion.identity;
        // Upright again but swapped with b, a now sits on the wrong spot. The board needs every
        // tile good, so it is still not won.
        a.ReplaceTiles(b.gameObject);
        Check();
        Assert.False(a.good);
        Assert.False(Won);

        // A second swap puts both tiles back, and the board is won.
        a.ReplaceTiles(b.gameObject);
        Check();
        Assert.True(Won);
    }

    [Fact]
    public void WinningAModeOneLevelScoresSavesAndUnlocksTheNext()
    {
        Start(Returning);
        Open("mode1", 1);
        Select();
        Place();
        Check();
        Assert.True(Won);
        // A check right after touching the board stays within the move budget and gives three
        // stars and 160.
        Assert.Equal(new[] { false, false, true }, controller.starImageArray.Select(i => i.enabled));
        Assert.Equal("160", controller.scoreText.text);
        Assert.Equal("160", controller.totalScoreText.text);
        Assert.Equal("160", PlayerPrefManager.getLevelScore(0));
        Assert.Equal("160", PlayerPrefManager.getTotalScore());
        // Winning level 1 unlocks the button of level 2.
        Assert.False(Buttons[1].lockIcon.activeSelf);
        // The score is logged as not reported, once, next to one analytics line for mode1 level 0.
        Assert.Equal(1, Count("Score not reported: 160"));
        Assert.Equal(1, Count("Analytics: Complete Game / Mode mode1 / Level 0 score 160"));
        Assert.Equal(1, Count("Sound: WinSound"));
    }

    /// <summary>
    /// Makes failedChecks checks in all: the loop adds failedChecks - 1 taps on empty space and
    /// Check makes the last, so Play(16) makes 16. The result is the star count, found from the one
    /// lit image: index 1 lit gives 2.
    /// </summary>
    int Play(int failedChecks)
    {
        Open("mode1", 1);
        Select();
        for (int i = 1; i < failedChecks; i++)
            Run("click 9 9");
        Place();
        Check();
        return System.Array.FindIndex(controller.starImageArray, i => i.enabled) + 1;
    }

    [Fact]
    public void StarsFollowTheMoveBudgetAndOnlyABetterScoreIsSaved()
    {
        // Four tiles: 16 checks in the budget; 3 stars (160) within it, 2 (80) below 24, else 1 (16).
        Start(Returning);
        Assert.Equal(2, Play(16));
        // The total follows the level's best score: 80 after the first win.
        Assert.Equal("80", controller.totalScoreText.text);
        Assert.Equal(3, Play(15));
        // A better result raises the total to 160, not 80 + 160 = 240, because only the level's
        // best counts.
        Assert.Equal("160", controller.totalScoreText.text);
        Assert.Equal(1, Play(24));
        Assert.Equal(2, Play(23));
        // The worse results after that still show their stars, but the saved score, stars and
        // total keep the 160 best.
        Assert.Equal("160", PlayerPrefManager.getLevelScore(0));
        Assert.Equal(3, PlayerPrefManager.getLevelStarCount(0));
        Assert.Equal("160", PlayerPrefManager.getTotalScore());
    }

    [Fact]
    public void ModeTwoIsWonWhenEveryLinkShows()
    {
        Start(() =>
        {
            Returning();
            PlayerPrefManager.setExtraHintCount(1);
        });
        Open("mode2", 1);
        Select();
        Place();
        // One tile is left turned a quarter off, so the board is not solved when the hint is used.
        Tiles[0].transform.Rotate(Vector3.back, 90);
        // The hint's check and a tap while it waits both find the board won: it is completed once.
        Run("call GameController useHint", "wait 61");
        Check();
        Run("wait 60");
        Assert.True(Won);
        Assert.Equal(1, Count("Mode mode2 / Level 0"));
        Assert.Equal(1, Count("Complete Game"));
    }

    [Fact]
    public void ModeTwoMismatchHidesBothLinksButNotOnTheEdgeNorOnIslands()
    {
        Start(Returning);
        Open("mode2", 1);
        Select();
        Place();
        // On the placed board, tile 0's slot 1 and tile 1's slot 3 face each other; renaming one
        // half makes their elements differ.
        Transform right = Tiles[0].slots[1], left = Tiles[1].slots[3];
        right.GetChild(1).gameObject.name = "Other";
        Check();
        Assert.False(Link(right).enabled);
        Assert.False(Link(left).enabled);
        // A link on tile 0's slot 0, where no tile faces it, stays shown.
        Assert.True(Link(Tiles[0].slots[0]).enabled);
        Assert.False(Won);

        // With both tiles marked as islands, the mismatch no longer blocks the win.
        Tiles[0].isIsland = Tiles[1].isIsland = true;
        Check();
        Assert.True(Won);
    }

    [Fact]
    public void HintPutsATileInPlaceAndLocksItUntilHintsRunOut()
    {
        Start(() =>
        {
            Returning();
            PlayerPrefManager.setExtraHintCount(1);
        });
        Open("mode1", 1);
        // First throws unless the opened level has at least one tile off its spot or turned.
        Tile wrong = Tiles.First(t => !(t.transform.position == t.originalPosition && t.transform.rotation == Quaternion.identity));
        Run("call GameController useHint");
        Assert.True(wrong.transform.position == wrong.originalPosition && wrong.transform.rotation == Quaternion.identity);
        Assert.False(wrong.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0, PlayerPrefManager.getExtraHintCount());
        Assert.False(menu.shopPanel.activeSelf);

        // With no hints left, asking for one again opens the shop instead.
        Run("call GameController useHint");
        Assert.True(menu.shopPanel.activeSelf);
    }

    [Fact]
    public void ShuffleNeverLeavesTheBoardSolved()
    {
        Start(Returning);
        Open("mode1", 1);
        Place();
        // The spots are taken from the placed board, so every tile must still end on one of them
        // after the shuffle.
        Vector3[] spots = Tiles.Select(t => t.transform.position).ToArray();
        Run("call GameController Shuffle");
        Assert.Contains(Tiles, t => !t.good);
        Assert.All(Tiles, t => Assert.Contains(spots, s => s == t.transform.position));
    }

    [Fact]
    public void RestartPutsTheLevelBackAsItOpened()
    {
        Start(Returning);
        Open("mode1", 1);
        // The state is compared as printed position and z angle, so the restored board must print
        // exactly the same values.
        string[] opened = Tiles.Select(t => At(t) + " " + t.transform.rotation.eulerAngles.z).ToArray();
        Select();
        Run("call GameController RotateRight", "drag " + At(Tiles[0]) + " " + At(Tiles[1]), "call GameController RestartLevel");
        Assert.Equal(opened, Tiles.Select(t => At(t) + " " + t.transform.rotation.eulerAngles.z));
    }

    [Fact]
    public void NextAndPreviousStopAtLockedLevelsAndTheEnd()
    {
        Start(() =>
        {
            Returning();
            PlayerPrefs.SetInt("lastLevel_mode1", 1);
        });
        Open("mode1", 1);
        // With lastLevel_mode1 = 1, the second Next is refused at the locked third level: the
        // index stays 1, the board keeps six tiles and the locked sound plays once.
        Run("call GameController Go2NextLevel", "call GameController Go2NextLevel");
        Assert.Equal(1, controller.currentLevelIndex);
        Assert.Equal(6, Tiles.Length);
        Assert.Equal(1, Count("Sound: LockedSound"));

        // Previous from the first level is refused in the same way, which makes the second locked
        // sound.
        Run("call GameController GoPreviousLevel", "call GameController GoPreviousLevel");
        Assert.Equal(0, controller.currentLevelIndex);
        Assert.Equal(4, Tiles.Length);
        Assert.Equal(2, Count("Sound: LockedSound"));

        PlayerPrefs.SetInt("lastLevel_mode1", 3);
        // Once level 3 is open, Next past the last level leads back to the level list with the
        // board cleared.
        Run("level 3", "call GameController Go2NextLevel");
        Assert.True(menu.levelsPanel.activeSelf);
        Assert.False(menu.gamePanel.activeSelf);
        Assert.Empty(Tiles);
    }

    [Fact]
    public void QuitDialogBlocksMoves()
    {
        Start(Returning);
        Open("mode1", 1);
        Select();
        Tile a = Tiles[0], b = Tiles[1];
        Vector3 spot = a.transform.position;
        Quaternion turn = a.transform.rotation;
        // switchQuitUI toggles the dialog: the first call opens it, and the call below closes it
        // so the drag works again.
        Run("call GameController switchQuitUI", "call GameController RotateRight", "drag " + At(a) + " " + At(b));
        Assert.True(a.transform.position == spot && a.transform.rotation == turn);
        Assert.Equal(0, Count("Sound: MoveSound"));

        Run("call GameController switchQuitUI", "drag " + At(a) + " " + At(b));
        Assert.False(a.transform.position == spot);
    }

    [Fact]
    public void NumbersToggleShowsTheNumbersNowAndOnLaterBoards()
    {
        Start(Returning);
        Open("mode1", 1);
        // The number sprite of each half is the Shape component's number, on the slot's second
        // child.
        SpriteRenderer[] Numbers() => Tiles.SelectMany(t => t.slots).Select(s => s.GetChild(1).GetComponent<Shape>().number).ToArray();
        Assert.DoesNotContain(Numbers(), n => n.enabled);
        Run("call MenuController setNumbersToggle true");
        Assert.All(Numbers(), n => Assert.True(n.enabled));
        // The setting still holds for the board shown after a restart.
        Run("call GameController RestartLevel");
        Assert.All(Numbers(), n => Assert.True(n.enabled));
    }

    [Fact]
    public void AddedHintsJoinTheSavedCount()
    {
        Start(() =>
        {
            Returning();
            PlayerPrefManager.setExtraHintCount(2);
        });
        Open("mode1", 1);
        // The 3 added hints join the 2 saved ones: 5 is both shown and saved.
        Run("call GameController updateExtraHintCount 3");
        Assert.Equal("5", controller.extraHintsText.text);
        Assert.Equal(5, PlayerPrefManager.getExtraHintCount());
    }

    Generator StartBuilder()
    {
        Launch(Program.BuildGenerator);
        // The builder scene is launched instead of the game, and its Generator is found among the
        // active objects.
        return Object.FindObjectOfType<Generator>();
    }

    [Fact]
    public void BoardSizeIsTypedOrSteppedByOne()
    {
        Generator generator = StartBuilder();
        // Width is typed as 4 and stepped up to 5. Height steps down to 2 from the builder's
        // starting 3.
        Run("type Width 4", "call Generator IncreaseSize width", "call Generator DecreaseSize height");
        Assert.Equal("5", generator.iWidth.text);
        Assert.Equal("2", generator.iHeight.text);
    }

    [Fact]
    public void GeneratedBoardIsCentredAndTouchingHalvesMatch()
    {
        Generator generator = StartBuilder();
        Run("type Width 4", "call Generator Generate");
        // For each half, counts the halves of other tiles at the same world position and checks
        // that their names and colours match. Each touching pair is seen from both of its sides,
        // so it adds 2.
        int Touching()
        {
            Transform[] halves = Tiles.SelectMany(t => t.slots).Where(s => s.childCount > 1).Select(s => s.GetChild(1)).ToArray();
            int touching = 0;
            foreach (Transform a in halves)
                foreach (Transform b in halves.Where(b => b.parent.parent != a.parent.parent && b.position == a.position))
                {
                    touching++;
                    Assert.Equal(a.gameObject.name, b.gameObject.name);
                    Assert.Equal(a.GetComponent<SpriteRenderer>().color, b.GetComponent<SpriteRenderer>().color);
                }
            return touching;
        }
        // A 4 by 3 grid has 3 × 3 = 9 side-by-side and 4 × 2 = 8 stacked neighbours, so 17
        // touching pairs, each counted twice.
        Assert.Equal(2 * 17, Touching());
        // The x extremes sum to 0, so the board is centred on x. The y extremes sum to 1, so its
        // centre sits at y 0.5. Both sums are compared to three decimal places.
        Assert.Equal(0, Tiles.Min(t => t.transform.position.x) + Tiles.Max(t => t.transform.position.x), 3);
        Assert.Equal(1, Tiles.Min(t => t.transform.position.y) + Tiles.Max(t => t.transform.position.y), 3);
        // The generated layout counts as solved: every tile starts on its originalPosition.
        Assert.All(Tiles, t => Assert.True(t.originalPosition == t.transform.position));

        // No element is named after red: in maze mode the sides facing red stay empty, else they take any half.
        generator.TileElementList[0].name = "Crimson";
        Run("call Generator Generate");
        // In maze mode at least one slot keeps fewer than two children, and the halves that do
        // touch still match.
        Assert.Contains(Tiles.SelectMany(t => t.slots), s => s.childCount < 2);
        Touching();
        generator.isMazeMode = false;
        Run("call Generator Generate");
        // Outside maze mode every slot gets a half.
        Assert.All(Tiles.SelectMany(t => t.slots), s => Assert.Equal(2, s.childCount));
    }

    [Fact]
    public void ClickingATileBeforeShufflingDeletesItAndRenumbers()
    {
        StartBuilder();
        Run("call Generator Generate");
        Tile second = Tiles[1];
        // Assert.False relies on Object's conversion to bool, which is false once the tile is
        // destroyed.
        Run("click " + At(second));
        Assert.False(second);
        // Tiles[4] is read from the list renumbered after the first deletion.
        Tile fifth = Tiles[4];
        Run("click " + At(fifth));
        Assert.False(fifth);
        // The seven tiles left are renamed 1 to 7 in order, with no gaps where the deleted ones
        // were.
        Assert.Equal(Enumerable.Range(1, 7).Select(i => i.ToString()), Tiles.Select(t => t.gameObject.name));
    }

    [Fact]
    public void ShuffleScramblesTheSameSpotsAndEndsDeleting()
    {
        StartBuilder();
        Run("call Generator Generate");
        Vector3[] spots = Tiles.Select(t => t.transform.position).ToArray();
        Run("call Generator Shuffle", "click " + At(Tiles[0]));
        // After Shuffle, a click on a tile no longer deletes it: all 9 tiles remain.
        Assert.Equal(9, Tiles.Length);
        Assert.All(spots, s => Assert.Contains(Tiles, t => t.transform.position == s));
        // The tiles still cover the spots they had, but at least one is off its original spot or
        // turned.
        Assert.Contains(Tiles, t => t.transform.position != t.originalPosition || t.transform.rotation != Quaternion.identity);
    }
}
