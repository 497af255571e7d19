using UnityEngine;
using UnityEngine.Profiling;

public class MapRenderer : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
