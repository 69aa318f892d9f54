using UnityEngine;

/// <summary>
/// Holds the colours the board builder gives the halves, one per tile element.
/// </summary>
public class ColorGenerator : MonoBehaviour
{
    public static ColorGenerator instance;

    public Color[] selectedColorMap;

    void Awake()
    {
        instance = this;
    }
}
