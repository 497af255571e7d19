/*
 * A MonoBehaviour whose Start and Update hooks run no code.
 */
using UnityEngine;

public class MapRenderer : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
