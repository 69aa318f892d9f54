using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using ExtraTools.Sets;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

/// <summary>
/// Editor-style board builder: makes a width×height grid of random tiles whose touching halves
/// match, then can shuffle it or delete tiles by clicking.
/// </summary>
public class Generator : MonoBehaviour
{

    [System.Serializable]
    public class TileElement
    {
        public string name;
        public bool active;
        public GameObject shape;
        public int occuranceCount;
    }

    [System.Serializable]
    public class FullSlot {
        public string name;
        public string color;
    }

    public bool isMazeMode = true;

    public bool isNumbersOn;
	
    public List<TileElement> TileElementList = new List<TileElement>();

    List<GameObject> halfs = new List<GameObject>();

    public InputField iWidth;
    public InputField iHeight;

    public GameObject[] TileArray;

    public List<FullSlot> Slots = new List<FullSlot>();

    int width = 0;
    int height = 0;

    int count = 0;
    float x = 0;
    float y = 0;

    /// <summary>
    /// Spacing between tile centres in world units; it also decides when a new row starts.
    /// </summary>
    float delta = 3.77f;

    public GameObject TileContainerPrefab;
    GameObject TileContainer;

    List<GameObject> Tiles = new List<GameObject>();
    List<Vector3> Positions = new List<Vector3>();

    bool shuffled;

    /// <summary>
    /// The colour index moves forward for every element, active or not, so each element keeps a
    /// fixed colour from selectedColorMap.
    /// </summary>
    void BufferHalfs() {
        halfs.Clear();

        int colorMapIndex = 0;

        foreach (TileElement obj in TileElementList)
        {
            if (obj.active && obj.shape != null)
            {
                if (isNumbersOn)
                    obj.shape.GetComponent<Shape>().number.enabled = true;
                else
                    obj.shape.GetComponent<Shape>().number.enabled = false;


                obj.shape.GetComponent<SpriteRenderer>().color = ColorGenerator.instance.selectedColorMap[colorMapIndex];

                halfs.Add(obj.shape);
            }

            obj.occuranceCount = 0;
            ++colorMapIndex;
        }
    }

    public void Generate()
    {
        BufferHalfs();

        width = int.Parse(iWidth.text);
        height = int.Parse(iHeight.text);

        Destroy(TileContainer);
        Slots.Clear();
        Tiles.Clear();
        Positions.Clear();

        shuffled = false;

        TileContainer = Instantiate(TileContainerPrefab);
        x = y = count = 0;

        // Tiles are laid out row by row: x goes back to 0 at each row start and y drops by delta,
        // so y is 0 only in the first row.
        while (count < width * height)
        {
            //if we pass a full layer, we reset the width back to 0
            //and we decrease the Y
            x = delta * (count % width);

            if (!((count == 0) || (x != 0))) {
                y -= delta;
            }

            //Generate tile based on Templates
            //Get a random prefab from the templates array
            int rndIndex = Random.Range(0, TileArray.Length);

            //Instantiate a new tile using the prefab, at x y with no particular rotation
            GameObject obj = Instantiate(TileArray[rndIndex], new Vector3(x, y, 0), Quaternion.identity);
            obj.name = (count + 1).ToString();
            obj.transform.parent = TileContainer.transform;

            //Add this gameobject to the Tiles list
            Tiles.Add(obj);

            //Add a buffer of positions to return the tiles after
            Positions.Add(obj.transform.localPosition);

            //for each side of our new prefab
            for (int i = 0; i < 4; i++)
            {

                // Slots holds four entries per tile, an empty one for a skipped side; the count*4-3
                // and (count-width+1)*4-2 indexes rely on that layout.
                Transform slot = obj.GetComponent<Tile>().slots[i];

                //Get a random gameobject from our halfs buffer
                GameObject go = halfs[Random.Range(0, halfs.Count)];

                //Get the tiles to match
                if (count == 0)		//this is the first tile, it is generated randomly
                {
                }
                else if (y == 0)	//this is the first row of tiles, execept the first one
				{
                    if (i == 3) {
                        // In the first row, side 3 copies the name and colour of side 1 of the
                        // previous tile, e.g. tile 2 reads Slots[5].
                        go = findMatch(Slots[count * 4 - 3].name, Slots[count * 4 - 3].color);
                        Debug.Log("i:3 --- color: " + Slots[count * 4 - 3].color);

                    }
                }
                else if (i == 0)	//other rows, 0 element (left part)
                {
                    Debug.Log("i:0 --- color: " + Slots[(count - width + 1) * 4 - 2].color);
                    // In lower rows, side 0 copies side 2 of the tile directly above.
                    go = findMatch(Slots[(count - width + 1) * 4 - 2].name, Slots[(count - width + 1) * 4 - 2].color);
                } else if (i == 3 && x != 0) {
                    Debug.Log("i:3 && x != 0  --- color: " + Slots[(count) * 4 - 3].color);
                    go = findMatch(Slots[count * 4 - 3].name, Slots[count * 4 - 3].color);
                }


                // In maze mode a side with no matching element stays empty; otherwise it takes a
                // random half.
                if (isMazeMode && go == null)
                {
                    Debug.Log(" do nothing trigger.");
                    Slots.Add(new FullSlot());
					continue;
                }

                if (go == null)
                    go = halfs[Random.Range(0, halfs.Count)];

                //Instantiate a new object in this slot, with the slot's rotation
                GameObject insidePartOfShape = Instantiate(go, slot.position, slot.rotation);
                    
                //Rotate it to match the corresponding wall
                if (i == 1)
                {
                    insidePartOfShape.transform.GetChild(0).Rotate(new Vector3(0, 0, 90));
                }
                else if (i == 2)
                {
                    insidePartOfShape.transform.GetChild(0).Rotate(new Vector3(0, 0, 180));
                }
                else if (i == 3)
                {
                    insidePartOfShape.transform.GetChild(0).Rotate(new Vector3(0, 0, 270));
                }

                insidePartOfShape.name = go.name;
                insidePartOfShape.transform.parent = slot;
				
                // The colour is taken from the half's tag, and findMatch searches by it.
                Slots.Add(new FullSlot() { name = insidePartOfShape.name, color = insidePartOfShape.tag });
            }

            count++;
        }
		
		
		
		
		float zoomCompensation = 0.5f;
		
        //put all the tiles in their center position
		TileContainer.transform.position = new Vector3(-(width - 1) * delta / 2.0f, (height - 1) * delta / 2.0f + zoomCompensation, 0);
		
		
		
        float scale;

        if (width > 3 || height > 6)
            scale = 0.33f;
		else
		{
			scale = 0.35f;
		}

        TileContainer.transform.localScale = new Vector3(scale, scale, 1);
		
        // A second pass shifts by the scaled tiles' bounding-box centre.
        TileContainer.transform.position -= new Vector3(FindCenterPoint(Tiles).x, (FindCenterPoint(Tiles).y - zoomCompensation), 0);

        foreach (GameObject tile in Tiles)
            tile.GetComponent<Tile>().originalPosition = tile.transform.position;



    }

    public Vector3 FindCenterPoint(List<GameObject> objs)
    {
        if (objs.Count == 0)
            return Vector3.zero;

        if (objs.Count == 1)
            return objs[0].transform.position;

        var bounds = new Bounds(objs[0].transform.position, Vector3.zero);

        for (var i = 1; i < objs.Count; i++)
        {
            bounds.Encapsulate(objs[i].transform.position);
        }

        return bounds.center;
    }


    /// <summary>
    /// Matches the colour against element names only; the part argument is not used. When several
    /// elements share a name, the last one wins; none gives null.
    /// </summary>
    public GameObject findMatch(string part, string color)	//find match method. Finds a game object inside the halfs list that matches the criteria of color parameter (the slots of Slot arrays are filled checking the color parameter)
    {
        GameObject go = null;

        foreach (TileElement obj in TileElementList)
        {
            if (obj.name == color)
            {
                go = obj.shape;
                obj.occuranceCount++;
            }
        }

        return go;
    }

    public void Shuffle()  //tiles shuffle method
    {
        shuffled = true;
		
		//shuffle the list
		for (int i = 0; i < Tiles.Count; i++)
		{
			if (Tiles[i] != null)
			{
				GameObject go = Tiles[i];

				// Fisher–Yates step; null entries in Tiles are left in place but can still be
				// swapped into.
				int rnd = Random.Range(i, Tiles.Count);

				Tiles[i] = Tiles[rnd];
				Tiles[rnd] = go;
			}
		}

		//move and rotate the tiles with that random order
		for (int i = 0; i < Tiles.Count; i++)
		{
			if (Tiles[i] != null)
			{
				Tiles[i].transform.localPosition = Positions[i];
				int rnd = Random.Range(0, 4);
				Tiles[i].transform.Rotate(Vector3.back, 90 * rnd);
				
				for (int k = 0; k < Tiles[i].transform.childCount; k++)
				{
					// Inner shapes turn by the same amount as their tile, 90 per step.
					Tiles[i].transform.GetChild(k).GetChild(1).GetChild(0).Rotate(new Vector3(0, 0, 90 * rnd));	//rotation each half of the partial shapes
				}
			}
		}
    }

    public void IncreaseSize(string size)
    {
        // Throws if the field does not hold an integer; no bounds are checked, so sizes can go to
        // zero or below.
        if (size == "width")
            iWidth.text = (int.Parse(iWidth.text) + 1).ToString();

        if (size == "height")
            iHeight.text = (int.Parse(iHeight.text) + 1).ToString();
    }

    public void DecreaseSize(string size)
    {
        if (size == "width")
            iWidth.text = (int.Parse(iWidth.text) - 1).ToString();

        if (size == "height")
            iHeight.text = (int.Parse(iHeight.text) - 1).ToString();
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0) && !shuffled)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity);

            PointerEventData cursor = new PointerEventData(EventSystem.current);
            cursor.position = Input.mousePosition;
            List<RaycastResult> objectsHit = new List<RaycastResult>();
            EventSystem.current.RaycastAll(cursor, objectsHit);

            if (hit.collider != null && hit.collider.gameObject.tag == "tile" && objectsHit.Count == 0)
            {
                Destroy(hit.collider.gameObject);

                // Tile names are 1-based list positions and are renumbered after each removal so
                // this index stays in step with Tiles and Positions.
                int posIndex = int.Parse(hit.collider.gameObject.name) - 1;

                Tiles.RemoveAt(posIndex);
                Positions.RemoveAt(posIndex);

                for (int i = 0; i < Tiles.Count; i++)
                {
                    if (Tiles[i] != null)
                        Tiles[i].name = (i + 1).ToString();
                }
            }
        }
    }
}
