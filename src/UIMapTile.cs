using UnityEngine;

//a background tile of the navigation map
public class UIMapTile : MonoBehaviour
{
    [HideInInspector]
    public int x;
    [HideInInspector]
    public int y;

    public void Init(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}
