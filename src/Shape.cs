using UnityEngine;

/// <summary>
/// A coloured half on a tile's side; its number label can be shown or hidden.
/// </summary>
public class Shape : MonoBehaviour
{
    public SpriteRenderer number;
}
