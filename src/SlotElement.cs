using UnityEngine;

/// <summary>
/// Marks one of a tile's four sides.
/// </summary>
public class SlotElement : MonoBehaviour
{
}
