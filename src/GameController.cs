using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.EventSystems;

/// <summary>
/// Scene-wide game state and flow: owns the current level instance, checks the win condition,
/// scores, hints, shuffling and level navigation, and survives scene loads.
/// </summary>
public class GameController : MonoBehaviour
{
    private static GameController _instance;

    /// <summary>
    /// Lazily resolved from the scene on first access, so it returns null if no GameController
    /// exists yet.
    /// </summary>
    public static GameController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameController)) as GameController;
            }
            return _instance;
        }
    }

    public static bool tutorialTouch = false;

    public string gameMode;
    public Button hintButton;
    public Image[] starImageArray;

    [HideInInspector]
    public int activeTileID;
    [HideInInspector]
    public int goodTiles;
    [HideInInspector]
    public GameObject activeTile;
    [HideInInspector]
    public bool inDrag;
    [HideInInspector]
    public bool complete;

    public List<SpriteRenderer> links;
    public List<GameObject> Tiles;

    public List<SlotElement> slotList;

    public List<BoxCollider2D> Halves;

    List<Vector3> Positions;

    public Text extraHintsText;
    public Text levelNo;
    public Text scoreText;
    public GameObject[] tutorialArray;
    public GameObject[] levelArray;

    public GameObject[] mode1LevelPrefabArray;
    public GameObject[] mode2LevelPrefabArray;
    public int currentLevelIndex;
    public GameObject currentLevelPrefab;

    public GameObject levelListItemPrefab;
    public GameObject levelListPanel;

    public Text totalScoreText;

    int movesCount;
    int scoreMultiplier;
    public int extraHintsCount;

    private void Awake()
    {
        // Kept across scene loads so level state and the static instance stay valid after a scene
        // change.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // in app purchase init
        UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
        UM_InAppPurchaseManager.Client.Connect();

        // A first-time player gets 5 hints and both flags, so migration only runs for players who
        // already had saved data.
        if (PlayerPrefManager.getPlayedBefore())
        {
            if (!PlayerPrefManager.getMigratedBefore())
            {
                migrateToNewVersion();
            }
        }
        else
        {
            updateExtraHintCount(5);
            PlayerPrefManager.setPlayedBefore();
            PlayerPrefManager.setMigratedBefore();
        }

        // Throws if the stored total score text is not a valid integer.
        int totalScore = int.Parse(PlayerPrefManager.getTotalScore());
        totalScoreText.text = string.Format("{0:n0}", totalScore);
    }

    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        // Unsubscribed on the first result, so later connection events are not handled here.
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;
        if (result.isSuccess)
        {
            Debug.Log("Store Connected");
        }
        else
        {
            Debug.Log("Failed to connect store");
        }
    }
    
    /// <summary>
    /// Rebuilds every per-level list by tag and layer lookup, so it must run after the new level is
    /// instantiated and the old one is destroyed, or stale objects are picked up.
    /// </summary>
    public void setupTiles()	//method is called by the generator when a level is created
    {
        Tiles = new List<GameObject>();
        GameObject[] objs = GameObject.FindGameObjectsWithTag("tile");

        foreach (GameObject go in objs)
        {
            Tiles.Add(go);
        }

        slotList = new List<SlotElement>();
        GameObject[] objSlot = GameObject.FindGameObjectsWithTag("slot");

        foreach (GameObject goSlot in objSlot)
        {
            slotList.Add(goSlot.GetComponent<SlotElement>());
        }

        Positions = new List<Vector3>();		//adds the position of the tiles to a list

        // Positions is filled in the same order as Tiles, and ShuffleUp indexes both lists
        // together.
        for (int i = 0; i < Tiles.Count; i++)
        {
            Positions.Add(Tiles[i].transform.position);
        }
		
        bool numbersToggle = PlayerPrefManager.getNumbersToggle();
        links = new List<SpriteRenderer>();		//list will contain all the lateral spriterenderers used in the win condition

        Halves = new List<BoxCollider2D>();
        BoxCollider2D[] colliders = FindObjectsOfType(typeof(BoxCollider2D)) as BoxCollider2D[];		//contains all the boxcollider2Ds in the scene

        foreach (BoxCollider2D obj in colliders)
        {
            // Only colliders on layer 9 count as shape halves; each one's sibling at child 0 is
            // the link sprite used by the mode-2 win check.
            if (obj.gameObject.layer == 9)
            {
                Halves.Add(obj);
                links.Add(obj.transform.parent.GetChild(0).GetComponent<SpriteRenderer>());

                if (numbersToggle)
                {
                    obj.transform.parent.GetChild(1).GetComponent<Shape>().number.enabled = true;
                }
                else
                {
                    obj.transform.parent.GetChild(1).GetComponent<Shape>().number.enabled = false;
                }
            }
        }
 

        scoreMultiplier = 0;
        // Move budget is 4 per tile, e.g. 6 tiles give 24 checks before the 3-star score is no
        // longer possible.
        movesCount = Tiles.Count * 4;

        extraHintsCount = PlayerPrefManager.getExtraHintCount();
        extraHintsText.text = extraHintsCount.ToString();

        complete = false;

        // A negative index gets label "0"; otherwise the label is 1-based.
        if(currentLevelIndex < 0) {
            levelNo.text = "0";
        } else {
            levelNo.text = (currentLevelIndex + 1).ToString();
        }

    }


    void Update()
    {
		if (Input.GetMouseButtonDown(0))		//check if LMB is pressed
		{
			Vector3 mousePos2D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            PointerEventData cursor = new PointerEventData(EventSystem.current);
            cursor.position = Input.mousePosition;
            List<RaycastResult> objectsHit = new List<RaycastResult>();
            EventSystem.current.RaycastAll(cursor, objectsHit);

            // Check if mouse is over GUI. Mouse cannot drag tiles if is over UI elements or 
            // tiles from 2D cannot be used if mouse over a 3D tile
            if (!Physics2D.Raycast(mousePos2D, Vector2.zero) && !Physics.Raycast(ray, out hit) && objectsHit.Count == 0 && activeTile != null)
            {
                StartCoroutine(checkTiles(0f));
            }
		}
    }

    /// <summary>
    /// Runs nothing while a drag is in progress or activeTileID is not 0, so the checks made during
    /// a drag are skipped.
    /// </summary>
    public IEnumerator checkTiles(float delay)		//win condition method, is checks all the tiles. Happens after you drop the tile at the end of the drag process from the OnMouseUp method in the Tile script
    {
		//this if condition is good for level mode, because it will not check the tiles while you are dragging
        if (!inDrag && activeTileID == 0)
        {
            yield return new WaitForSeconds(delay);

            // Every tile is rechecked on each call, so goodTiles always reflects the current
            // board.
            goodTiles = 0;

            for (int i = 0; i < Tiles.Count; i++)		//for every tile, check to see if they are in the correct position and if they are facing the correct way
            {
                Tiles[i].GetComponent<Tile>().checkStates();

                if (Tiles[i].GetComponent<Tile>().good)		//if the tile is in the correct position and facing the correct way, increase the goodTiles counter
                {
                    goodTiles++;
                }
            }

            if (gameMode == "mode1")
            {
                //if all the tiles are positioned the right way and level is not complete
                if (goodTiles == Tiles.Count && !complete)
                {
                    yield return new WaitForSeconds(delay);

                    StartCoroutine(LevelComplete());		//triggers level complete after the delay
                    yield break;
                }
            }
            else
            {
                // Outside mode1 the win rule is that every link sprite on a non-island tile is
                // enabled; island tiles are ignored.
                bool linkMissing = false;

                for (int i = 0; i < links.Count; i++)
                {
                    if (links[i].transform.parent.parent.GetComponent<Tile>().isIsland)
                    {
                        continue;
                    }
                    if (links[i].enabled != true)
                    {
                        linkMissing = true;
                    }
                }

                if (!linkMissing)
                {
                    yield return new WaitForSeconds(delay);

                    StartCoroutine(LevelComplete());		//triggers level complete after the delay
                    yield break;
                }
            }

            // Every failed check counts as a move: it raises scoreMultiplier and lowers
            // movesCount.
            scoreMultiplier++;
            movesCount--;

            instance.hintButton.interactable = true;		//level not complete. Player can get another hint.
        }
    }

    /// <summary>
    /// Stars depend on how many failed checks happened, e.g. with 6 tiles: under 24 gives 3 stars
    /// and 240 points, under 36 gives 2 stars and 120, otherwise 1 star and 24.
    /// </summary>
    public int calculateScore()
    {
        int score = 0;
        int stars = 0;

        if (movesCount > 0)
        {
            score = Tiles.Count * 10 * 4;

            starImageArray[2].enabled = true;
            starImageArray[1].enabled = false;
            starImageArray[0].enabled = false;

            stars = 3;
        }
        else if (scoreMultiplier < Tiles.Count * 4 * 1.5f)
        {          
            score = Tiles.Count * 5 * 4;

            starImageArray[2].enabled = false;
            starImageArray[1].enabled = true;
            starImageArray[0].enabled = false;

            stars = 2;
        }
        else
        {
            score = Tiles.Count * 4;

            starImageArray[2].enabled = false;
            starImageArray[1].enabled = false;
            starImageArray[0].enabled = true;

            stars = 1;
        }

        scoreText.rectTransform.localScale = Vector3.one * 1.2f;
        StartCoroutine(updateScoreText(score, 0));
        scoreText.text = string.Format("{0:n0}", score);
        scoreText.rectTransform.localScale = Vector3.one;

        int highestScore = int.Parse(PlayerPrefManager.getLevelScore(currentLevelIndex));

        // A level's saved score and stars change only when the new score beats the stored best.
        if (highestScore < score)
        {
            PlayerPrefManager.setLevelScore(score);
            PlayerPrefManager.setLevelStarCount(stars);
        }

        int totalScore = int.Parse(PlayerPrefManager.getTotalScore());

        // update total score only if current level highest score is not beaten
        totalScore += (highestScore > score) ? 0 : (score - highestScore);
        totalScoreText.text = string.Format("{0:n0}", totalScore);
        PlayerPrefManager.setTotalScore(totalScore);

        // update leaderboard
        LeaderboardManager lm = FindObjectOfType<LeaderboardManager>();
        if (lm != null)
        {
            lm.ReportScore(totalScore);
        }

        return score;
    }

    IEnumerator updateScoreText(int ScoreToUpdate, int lastScore)
    {
        int count = lastScore;

        // Steps by a tenth of the target, and by at least 1.
        while (count <= ScoreToUpdate + lastScore)
        {
            scoreText.text = count.ToString();

            yield return new WaitForSeconds(0.001f);

            count += Mathf.Max(1, ScoreToUpdate / 10);
        }
    }

    public void closeFirstTutorial()
    {
        Destroy(currentLevelPrefab);
    }

    /// <summary>
    /// FirstTimeCount runs -2, then -1, then 0 as the two tutorial steps finish; any other value is
    /// treated as a normal level.
    /// </summary>
    public IEnumerator LevelComplete()		//level complete method, carried out after the win condition is met
    {
        // Overlapping checks can each find the board won; only the first completes it.
        if (complete)
            yield break;
        complete = true;

        int firstTimeCount = PlayerPrefManager.getFirstTimeCount();

        // tutorial completed for the first time - animate to tutorial 2 step
        if (firstTimeCount == -2)
        {
            PlayerPrefManager.setFirstTimeCount(-1);
            currentLevelPrefab.GetComponent<TutorialPanel>().tutorialButton.GetComponent<BoxCollider2D>().enabled = false;
            yield return new WaitForSeconds(0.5f);
            complete = true;
            currentLevelPrefab.GetComponent<TutorialPanel>().tutorialButton.GetComponent<TutorialNextButton>().nextTut();

            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Tutorial", "Tut_1", "Tut_1", 0);
        }
        // tutorial completed for the first time - animate to back to main tutorial screen
        else if (firstTimeCount == -1)
        {
            PlayerPrefManager.setFirstTimeCount(0);
            complete = true;
            currentLevelPrefab.GetComponent<TutorialPanel>().tutorialButton.SetActive(true);

            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Tutorial", "Tut_2", "Tut_2", 0);
        }
        // tutorial completed before or this is level
        else
        {
            int score = calculateScore();

            GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Game", "Mode " + gameMode, "Level "+ currentLevelIndex, score);

            // The index can reach levelArray.Length, which Go2NextLevel treats as past the final
            // level.
            if (currentLevelIndex + 1 <= levelArray.Length)
            {
                currentLevelIndex++;
            }

            if (PlayerPrefManager.getLastLevel() < currentLevelIndex)
            {
                PlayerPrefManager.setLastLevel(currentLevelIndex);
            }

            MenuController.instance.openLevelCompletedPanel();
            // Tells Go2NextLevel that the index has already been advanced, so it is not increased
            // twice.
            levelCompleted = true;

            refreshLevelMap();

            // The level prefab is destroyed, so tile input on this level stops.
            Destroy(currentLevelPrefab);
            complete = true;
        }

        AudioManager.instance.PlayWin();		//win sound effect

        yield return 0;

        instance.hintButton.interactable = true;		//after level is complete, assumes player can get a hint to see what is the right answer
    }

    /// <summary>
    /// A negative index marks a tutorial with no level prefab, so there is nothing to restart.
    /// </summary>
    public void RestartLevel()    //restart level method (restart button)
    {
        if (currentLevelIndex < 0) {
            return;
        }
        DestroyImmediate(currentLevelPrefab);
        currentLevelPrefab = Instantiate(levelArray[currentLevelIndex]);

        setupTiles();
        movesCount = Tiles.Count * 4;
    }

    /// <summary>
    /// Moves are ignored once the level is complete; activeTile must be set or this throws.
    /// </summary>
    public void RotateRight()		//rotate tile right method (move is to the left)
    {
        if (complete)
            return;

        activeTile.GetComponent<Tile>().RotateRight();

        AudioManager.instance.PlayMove();
    }

    public void RotateLeft()		//rotate tile left method (move is to the right)
    {
        if (complete)
            return;

        activeTile.GetComponent<Tile>().RotateLeft();

        AudioManager.instance.PlayMove();
    }

    private bool levelCompleted;

    public float ang;
    /// <summary>
    /// Hints run out before anything is touched, so an empty count only opens the shop.
    /// </summary>
    public void useHint()		//method called by the hint button. Tries to find the first tile that is not in the correct position and rotation. Once he finds it, it is rotated to the correct rotation and moved to the correct location
    {
        // if no more extra hints, go to shop panel
        if (extraHintsCount <= 0)
        {
            MenuController.instance.openShopPanel();
            return;
        }

        hintButton.interactable = false;

        GameObject wrongTile = null;

        //loop looking for tiles with bad rotations or bad positions

        for (int i = 0; i < Tiles.Count; i++)		//check the tiles looking for one that is in the wrong position or rotation
        {
            // The first tile out of its original position or not at identity rotation is the one
            // that gets fixed.
            if (Tiles[i].GetComponent<Tile>().originalPosition != Tiles[i].transform.position || Tiles[i].transform.rotation != Quaternion.identity)
            {
                wrongTile = Tiles[i];
                break;
            }
        }

        if (wrongTile == null) {
            // all tiles are in place. Level is done.
            hintButton.interactable = true;
            return;
        }

        ang = wrongTile.transform.rotation.eulerAngles.z;

        GameObject destinationTile = null;

        // search tile which should be in original position
        for (int i = 0; i < Tiles.Count; i++)
        {
            // Finds the tile now sitting on the target's original position so the two can be
            // swapped; the target itself is found when only its rotation is wrong.
            if (Tiles[i].transform.position == wrongTile.GetComponent<Tile>().originalPosition)
            {
                destinationTile = Tiles[i];
                break;
            }
        }

        if (destinationTile == null) {
            // not found tile in the same position !
            hintButton.interactable = true;
            return;
        }

        wrongTile.GetComponent<Tile>().hideLinkAllSprites();
        destinationTile.GetComponent<Tile>().hideLinkAllSprites();

        if (wrongTile.transform.position == destinationTile.transform.position) {
            wrongTile.GetComponent<Tile>().RotateHintTile(ang);
        } else {
            wrongTile.GetComponent<Tile>().ReplaceTiles(destinationTile);
        }

        // The tile's transform is reset and its inner shapes are rotated by the old angle to keep
        // their world orientation.
        wrongTile.transform.rotation = Quaternion.identity;

        for (int i = 0; i < wrongTile.transform.childCount; i++)
        {
            wrongTile.transform.GetChild(i).GetChild(1).GetChild(0).Rotate(new Vector3(0, 0, ang));
        }

        extraHintsCount--;
        extraHintsText.text = extraHintsCount.ToString();
        PlayerPrefManager.setExtraHintCount(extraHintsCount);

        // The hint is spent before the check runs, and a one-second delay lets the move finish
        // first.
        StartCoroutine(instance.checkTiles(1.0f));

        wrongTile.GetComponent<SpriteRenderer>().enabled = false;
        wrongTile.GetComponent<BoxCollider2D>().enabled = false;
    }

    public void Shuffle() //tiles shuffle method
    {
		//a random shuffle can end up with every tile in the place and with the rotation that is perfect.
		//in this case, we tell it to shuffle again.

		//so we first shuffle them, and then we check the tile states to see if all of them are in their perfect place.
		//if they are, we shuffle again
		//if they aren't, we leave the shuffle. (declare shuffled as false)

        bool shuffled = true;

        // Reshuffles until at least one tile is wrong, so the board never starts solved; this
        // never stops if every shuffle yields a solved board, such as a single symmetric tile.
        while (shuffled)
        {
            ShuffleUp();

            goodTiles = 0;

            for (int i = 0; i < Tiles.Count; i++)
            {
                Tiles[i].GetComponent<Tile>().checkStates();

                if (Tiles[i].GetComponent<Tile>().good)
                {
                    goodTiles++;
                }
            }

            if (goodTiles == Tiles.Count)
            {
                shuffled = true;
            }
            else
            {
                shuffled = false;
            }
        }
    }

    void ShuffleUp()		//the suffling happens here
    {
		//randomly sort all the tiles
        for (int i = 0; i < Tiles.Count; i++)
        {
            GameObject go = Tiles[i];

            // Fisher–Yates step: draws from i to the end so each order is equally likely.
            int rnd = Random.Range(i, Tiles.Count);

            Tiles[i] = Tiles[rnd];
            Tiles[rnd] = go;
        }
		//move the tiles to where they should go
        for (int i = 0; i < Tiles.Count; i++)
        {
            Tiles[i].transform.position = Positions[i];
        }
		//rotate the tiles randomly
        for (int i = 0; i < Tiles.Count; i++)
        {
            int rnd = Random.Range(0, 4);
            Tiles[i].transform.Rotate(Vector3.back, 90 * rnd);
        }
		//update the current position for all of them
        for (int i = 0; i < Tiles.Count; i++)
        {
            // Must run after the moves and rotations so each tile records its shuffled spot.
            Tiles[i].GetComponent<Tile>().updateCurrentPos();
        }
    }

    public void switchQuitUI()
    {
        complete = !complete;
    }

    /// <summary>
    /// Unless the level was just completed, the index is advanced here; indices past the last
    /// unlocked level are rolled back.
    /// </summary>
    public void Go2NextLevel()
    {
        int lastLevel = PlayerPrefManager.getLastLevel();

        if (!levelCompleted) {
            currentLevelIndex++;
        }

        if (currentLevelIndex <= lastLevel) {

            DestroyImmediate(currentLevelPrefab);

            // Reaching Length means every level is done, so the menu is shown instead of
            // instantiating.
            if (currentLevelIndex == levelArray.Length)
            {
                levelCompleted = false;
                MenuController.instance.gotoLevelsAfterGameOver();
                return;
            }

            currentLevelPrefab = Instantiate(levelArray[currentLevelIndex]);

            setupTiles();

            if (levelCompleted) {
                MenuController.instance.closeLevelCompletedPanel();
                levelCompleted = false;
            }
        } else {
            // Go back an index since we overstepped
            currentLevelIndex--;
            AudioManager.instance.PlayLevelLocked();
        }
    }

    public void GoPreviousLevel()
    {
        int previousLevelIndex = currentLevelIndex - 1;
        

        if (previousLevelIndex >= 0) {
            DestroyImmediate(currentLevelPrefab);

            currentLevelPrefab = Instantiate(levelArray[previousLevelIndex]);

            currentLevelIndex = previousLevelIndex;
            setupTiles();
        } else {
            AudioManager.instance.PlayLevelLocked();
        }
    }

    public void updateExtraHintCount(int hintCount)
    {
        int newExtraHintCount = hintCount + PlayerPrefManager.getExtraHintCount();
        PlayerPrefManager.setExtraHintCount(newExtraHintCount);
        extraHintsText.text = newExtraHintCount.ToString();
        extraHintsCount = newExtraHintCount;
    }

    public void refreshLevelMap()
    {
        for (int i = 0; i < levelListPanel.transform.childCount; i++)
        {
            LevelButton button = levelListPanel.transform.GetChild(i).GetComponentInChildren<LevelButton>();
            if (button != null)
            {
                button.refreshButton();
            }
        }
    }

    /// <summary>
    /// A coroutine so buttons created this frame exist before refreshLevelMap reads them the next
    /// frame.
    /// </summary>
    public IEnumerator populateLevelPanel(string gMode)
    {

        gameMode = gMode;
        // Destroy all children first if any
        if (levelListPanel != null)
        {
            DestroyChildrenImmediate(levelListPanel.transform);
        }

        if (gMode == "mode1")
        {
            levelArray = mode1LevelPrefabArray;
        }
        else
        {
            levelArray = mode2LevelPrefabArray;
        }

        // create level buttons
        for (int i = 0; i < levelArray.Length; i++)
        {
            GameObject obj = Instantiate(levelListItemPrefab);
            obj.transform.SetParent(levelListPanel.transform, false);
            LevelButton button = obj.GetComponentInChildren<LevelButton>();
            button.title.text = (i + 1).ToString();
            button.levelIndex = i;
        }

        yield return 0;

        refreshLevelMap();
    }

    public void DestroyChildrenImmediate(Transform transform)
    {
        // Children are collected first because destroying them immediately while looping over
        // childCount would skip entries.
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            children.Add(child);
        }
        foreach (Transform child in children)
        {
            DestroyImmediate(child.gameObject);
        }
    }

    /// <summary>
    /// Moves the old single-mode keys to mode1 keys; levels with score 0 are left in place under
    /// the old keys.
    /// </summary>
    void migrateToNewVersion()
    {
        int lastLevel = PlayerPrefs.GetInt("lastLevel");
        PlayerPrefs.SetInt("lastLevel_mode1", lastLevel);
        PlayerPrefs.DeleteKey("lastLevel");

        int levelScore = 0;
        int starCount = 0;
        for (int i = 0; i < mode1LevelPrefabArray.Length; i++)
        {
            levelScore = PlayerPrefs.GetInt("levelScore_" + i, 0);
            starCount = PlayerPrefs.GetInt("levelStarCount_" + i, 0);
            if (levelScore > 0)
            {
                PlayerPrefs.DeleteKey("levelScore_" + i);
                PlayerPrefs.DeleteKey("levelStarCount_" + i);
                PlayerPrefs.SetInt("levelScore_mode1_" + i, levelScore);
                PlayerPrefs.SetInt("levelStarCount_mode1_" + i, starCount);
            }
        }

        PlayerPrefManager.setMigratedBefore();
        PlayerPrefs.Save();
    }
}
