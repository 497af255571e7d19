using UnityEngine;

//clears the fog of war within sight around its map position
public class Revealer : MonoBehaviour
{
    public int sight;
}
