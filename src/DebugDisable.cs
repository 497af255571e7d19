/*
 * Gives a GameObject an OnDisable handler that runs no code.
 */
using UnityEngine;

public class DebugDisable : MonoBehaviour
{
    private void OnDisable()
    {
    }
}
