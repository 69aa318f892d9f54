using UnityEngine;

/// <summary>
/// Sits on a tutorial board and names the button that leads on from it.
/// </summary>
public class TutorialPanel : MonoBehaviour
{
    public GameObject tutorialButton;
}
