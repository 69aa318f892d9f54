/*
 * Switches the level list, game, level-completed and shop panels on and off, reached through the
 * static instance that Awake sets. On Start, a player whose first-time count is still -2 gets the
 * first tutorial board loaded into the game panel. openLevels shows the list and lets
 * GameController fill it as a coroutine. The numbers toggle saves the choice and applies it at
 * once to the number label of each half GameController lists.
 */
using UnityEngine;

/// <summary>
/// Shows and hides the menu panels, and opens the first tutorial step for a new player.
/// </summary>
public class MenuController : MonoBehaviour
{
    public static MenuController instance;

    public GameObject levelsPanel;
    public GameObject gamePanel;
    public GameObject levelCompletedPanel;
    public GameObject shopPanel;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (PlayerPrefManager.getFirstTimeCount() == -2)
        {
            GameController game = GameController.instance;
            // -1 is not a list index, so any score or stars saved during the tutorial would go
            // under keys ending in _-1.
            game.currentLevelIndex = -1;
            game.currentLevelPrefab = Instantiate(game.tutorialArray[0]);
            game.setupTiles();
            gamePanel.SetActive(true);
        }
    }

    public void openLevels(string mode)
    {
        levelsPanel.SetActive(true);
        StartCoroutine(GameController.instance.populateLevelPanel(mode));
    }

    public void openLevelCompletedPanel()
    {
        levelCompletedPanel.SetActive(true);
    }

    public void closeLevelCompletedPanel()
    {
        levelCompletedPanel.SetActive(false);
    }

    public void openShopPanel()
    {
        shopPanel.SetActive(true);
    }

    public void gotoLevelsAfterGameOver()
    {
        levelsPanel.SetActive(true);
        gamePanel.SetActive(false);
        levelCompletedPanel.SetActive(false);
    }

    public void setNumbersToggle(bool on)
    {
        PlayerPrefManager.setNumbersToggle(on);

        foreach (BoxCollider2D half in GameController.instance.Halves)
        {
            half.GetComponent<Shape>().number.enabled = on;
        }
    }
}
