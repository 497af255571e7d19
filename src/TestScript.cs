/*
 * Starts loading the main menu scene in the background without activating it.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {

    void Start()
    {
        // With allowSceneActivation false, the scene loads but does not switch in while the flag
        // stays false.
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MainMenuScene").allowSceneActivation = false;
    }
	void Update () {
		
	}
}
