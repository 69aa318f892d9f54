using UnityEngine;

/// <summary>
/// A square board tile with four slots (top, right, bottom, left); dragged to swap with another
/// tile, rotated in 90 degree steps, and checked against its solved spot and its neighbours.
/// </summary>
public class Tile : MonoBehaviour
{
    public Transform[] slots;
    public bool good;
    public Vector3 originalPosition;
    public bool isIsland;

    Vector3 currentPos;
    bool dragging;

    void Start()
    {
        updateCurrentPos();
    }

    public void updateCurrentPos()
    {
        currentPos = transform.position;
    }

    public void checkStates()
    {
        good = transform.position == originalPosition && transform.rotation == Quaternion.identity;

        // A half's link shows unless a half of another tile on the same point differs from it.
        foreach (Transform slot in slots)
        {
            if (slot.childCount < 2)
                continue;

            Transform half = slot.GetChild(1);
            bool match = true;

            foreach (BoxCollider2D other in GameController.instance.Halves)
            {
                if (other.transform.parent.parent != transform && other.transform.position == half.position
                    && (other.gameObject.name != half.gameObject.name || other.tag != half.tag))
                {
                    match = false;
                }
            }

            slot.GetChild(0).GetComponent<SpriteRenderer>().enabled = match;
        }
    }

    public void RotateRight()
    {
        Turn(90);
    }

    public void RotateLeft()
    {
        Turn(-90);
    }

    // Clockwise for a positive angle; the numbers turn back so they stay upright.
    void Turn(float angle)
    {
        transform.Rotate(Vector3.back, angle);

        foreach (Transform slot in slots)
        {
            if (slot.childCount > 1)
                slot.GetChild(1).GetChild(0).Rotate(new Vector3(0, 0, angle));
        }
    }

    public void RotateHintTile(float ang)
    {
        transform.Rotate(Vector3.back, ang);
    }

    public void ReplaceTiles(GameObject other)
    {
        Tile otherTile = other.GetComponent<Tile>();

        other.transform.position = currentPos;
        transform.position = otherTile.currentPos;

        updateCurrentPos();
        otherTile.updateCurrentPos();
    }

    public void hideLinkAllSprites()
    {
        foreach (Transform slot in slots)
        {
            slot.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    void OnMouseDown()
    {
        // The board builder's scene has no game to play.
        GameController game = GameController.instance;
        if (game == null || game.complete)
            return;

        game.activeTile = gameObject;
        game.inDrag = dragging = true;
    }

    void OnMouseDrag()
    {
        if (!dragging)
            return;

        Vector3 mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = new Vector3(mouse.x, mouse.y, currentPos.z);
    }

    void OnMouseUp()
    {
        if (!dragging)
            return;

        GameController.instance.inDrag = dragging = false;

        GameObject other = null;
        foreach (BoxCollider2D hit in Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition)))
        {
            if (hit.tag == "tile" && hit.gameObject != gameObject)
                other = hit.gameObject;
        }

        if (other != null)
            ReplaceTiles(other);
        else
            transform.position = currentPos;

        GameController.instance.StartCoroutine(GameController.instance.checkTiles(0f));
    }
}
