using UnityEngine;

public class CutsceneClouds : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Scrolls left at 50 units per second and wraps from x -580 back to 650 to loop endlessly;
        // y is reset to 0.
        transform.Translate(-50f*Time.deltaTime, 0, 0);
        if(transform.position.x < -580f)
        {
            transform.position = new Vector3(650, 0);
        }
    }
}
