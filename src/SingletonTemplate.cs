using UnityEngine;

// Base of the scene-wide managers: the one live instance of T, taken from the scene or created on first use.
public class SingletonTemplate<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T activeInstance;

    public static T instance
    {
        get
        {
            if (activeInstance == null)
            {
                activeInstance = FindObjectOfType<T>();
                if (activeInstance == null)
                {
                    activeInstance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return activeInstance;
        }
    }

    protected virtual void Awake()
    {
        if (activeInstance == null)
        {
            activeInstance = this as T;
        }
    }
}
