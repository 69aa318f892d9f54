using UnityEngine;

/// <summary>
/// The tutorial's button: leads from step 1 to step 2, and from there back to the levels.
/// </summary>
public class TutorialNextButton : MonoBehaviour
{
    void OnMouseDown()
    {
        nextTut();
    }

    public void nextTut()
    {
        GameController game = GameController.instance;

        if (PlayerPrefManager.getFirstTimeCount() == -1)
        {
            DestroyImmediate(game.currentLevelPrefab);
            game.currentLevelPrefab = Instantiate(game.tutorialArray[1]);
            game.setupTiles();
        }
        else
        {
            game.closeFirstTutorial();
            PlayerPrefManager.setFirstTimeCount(0);
            MenuController.instance.gotoLevelsAfterGameOver();
        }
    }
}
