using UnityEngine;

/// <summary>
/// This object is a singleton for canvases with permanent UIs that won't have multiple instances, including:
/// game HUDs and pause menus.
/// </summary>
public class PermanentUiCanvas : MonoBehaviour
{
    /// <summary>
    /// Holds the first canvas. Any later copy, for example from reloading a scene that contains it,
    /// destroys itself in Awake.
    /// </summary>
    private static GameObject instance;
    void Awake()
    {
        // Runs before the duplicate check, but the duplicate is destroyed right after, so only the
        // first survives loads.
        DontDestroyOnLoad(gameObject);

        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = gameObject;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
