using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the level list: its number, a lock until the level is reached, and the best
/// star rating.
/// </summary>
public class LevelButton : MonoBehaviour
{
    public Text title;
    public int levelIndex;
    public GameObject lockIcon;
    public Image[] starImages;

    public void refreshButton()
    {
        lockIcon.SetActive(levelIndex > PlayerPrefManager.getLastLevel());

        int stars = PlayerPrefManager.getLevelStarCount(levelIndex);

        for (int i = 0; i < starImages.Length; i++)
        {
            starImages[i].enabled = i == stars - 1;
        }
    }

    public void openLevel()
    {
        if (levelIndex > PlayerPrefManager.getLastLevel())
        {
            AudioManager.instance.PlayLevelLocked();
            return;
        }

        GameController game = GameController.instance;
        game.currentLevelIndex = levelIndex;
        DestroyImmediate(game.currentLevelPrefab);
        game.currentLevelPrefab = Instantiate(game.levelArray[levelIndex]);
        game.setupTiles();
        MenuController.instance.gamePanel.SetActive(true);
    }
}
