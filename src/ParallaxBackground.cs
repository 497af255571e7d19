/*
 * Fills a horizontal band with randomly chosen background elements once in Init, then moves the
 * layer with the camera at a per-axis fraction. Elements are parented to the layer, so they travel
 * with it. The override flags replace the band's top or bottom y, both for placement and for the
 * bounds handed to each element.
 */
using UnityEngine;

public class ParallaxBackground : MonoBehaviour {

    public interface BGElement {
        float PreGenerate(ParallaxBackground parent, UnityEngine.Vector2 topLeft, UnityEngine.Vector2 bottomRight);
        void GenerateNew(ParallaxBackground parent, UnityEngine.Vector2 topLeft, UnityEngine.Vector2 bottomRight);
    }

    public GameObject[] backgroundPrefabs;
    public Camera targetCamera;
    public float relativeToCameraMovementX = 1;
    public float relativeToCameraMovementY = 1;
    float fromX;
    float toX;

    public bool overrideTopY = false;
    public float overrideTopYValue;

    public bool overrideBottomY = false;
    public float overrideBottomYValue;

    [HideInInspector]
    public float currentX;

    Vector2 topLeft;
    Vector2 bottomRight;

	void Awake () {
        if (targetCamera == null)
        {
            targetCamera = Camera.main;
        }
	}

    public float getTopY()
    {
        if (overrideTopY)
        {
            return overrideTopYValue;
        }
        else
        {
            return topLeft.y;
        }
    }

    public float getBottomY()
    {
        if (overrideBottomY)
        {
            return overrideBottomYValue;
        }
        else
        {
            return bottomRight.y;
        }
    }

    public Vector2 getTopLeftVector()
    {
        if (overrideTopY)
        {
            return new Vector2(topLeft.x, overrideTopYValue);
        }
        else
        {
            return topLeft;
        }
    }

    public Vector2 getBottomRightVector()
    {
        if (overrideBottomY)
        {
            return new Vector2(bottomRight.x, overrideBottomYValue);
        }
        else
        {
            return bottomRight;
        }
    }

    public void Init(Vector2 _topLeft, Vector2 _bottomRight, bool assignColorFilter, Color colorFilter ,float gap = 0) {
        topLeft = _topLeft;
        bottomRight = _bottomRight;
        // The span widens by the larger of 1 and twice the absolute X factor. With factor 1, a
        // band from -10 to 10 is filled from -20 to 20; with factor 0.25 it stays at -10 to 10.
        fromX = topLeft.x * Mathf.Max(1, Mathf.Abs(relativeToCameraMovementX * 2));
        toX = bottomRight.x * Mathf.Max(1, Mathf.Abs(relativeToCameraMovementX * 2));
        currentX = fromX;
        // Elements are placed left to right until currentX reaches toX. The loop ends only if each
        // width plus gap is positive.
        while (currentX < toX) {
            // The prefab index runs from 0 up to but not including the array length. The y is
            // drawn uniformly between the bottom and top bounds, so the overrides shift where
            // elements appear.
            GameObject newBGElement = ColdwildPoolManager.Create(backgroundPrefabs[Random.Range(0, backgroundPrefabs.Length)], new Vector3(currentX, Random.Range(getBottomY(), getTopY()), transform.position.z), Quaternion.identity);
            if (assignColorFilter)
            {
                newBGElement.GetComponent<SpriteRenderer>().color = colorFilter;
            }
            newBGElement.transform.SetParent(this.transform);
            //The element returns its width, which gets added to current x along with the gap
            currentX += newBGElement.GetComponent<BGElement>().PreGenerate(this, getTopLeftVector(), getBottomRightVector()) + gap;
        }
        
    }

    void Update() {
        // A factor of 1 keeps the layer fixed on screen and 0 leaves it fixed in the world. Values
        // between give parallax; for example, 0.5 moves it half as far as the camera.
        transform.position = new Vector3(targetCamera.transform.position.x * relativeToCameraMovementX, targetCamera.transform.position.y * relativeToCameraMovementY, transform.position.z);
    }
}
