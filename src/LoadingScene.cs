/*
 * Runs the startup loading screen. It sets up the cursor and parallax layers, loads the saved or
 * preliminary language, and loads MainMenuScene in the background with activation held back.
 * Update fills the progress bar until the load reaches the 0.9 mark. It then opens the language
 * menu if no language is set yet, or swaps the bar for the any-button panel. On non-mouse
 * controller input, it fades to black and activates the loaded scene in the fade's callback.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoadingScene : MonoBehaviour
{
    AsyncOperation asyncLoad;

    public Image progressBarFront;
    public GameObject anyButtonPanel;
    public Canvas mainCanvas;
    public RectTransform referencePixel;

    /// <summary>
    /// AsyncOperation.progress stops at 0.9 while allowSceneActivation is false, so 0.9 counts as
    /// fully loaded.
    /// </summary>
    const float FILL_AMOUNT_DONE = 0.9f;

    public Texture2D gameCursor;

    string preselectedLanguage;

    public LanguageChoiceMenu languageChoiceMenu;
    public ParallaxBackground[] backgrounds, cloudLayers;

    bool loadInProgress = false;

    private void Awake()
    {
        Application.targetFrameRate = 60;
        Cursor.SetCursor(gameCursor, Vector2.zero, CursorMode.ForceSoftware);

        for(int i = 0;i < backgrounds.Length; i++)
        {
            backgrounds[i].Init(new Vector2(-Screen.width / 2f, Camera.main.orthographicSize), new Vector2(150 + Screen.width / 2, -Camera.main.orthographicSize), false, Color.white, 0f);
        }

        Vector2 worldSpacePixel = Camera.main.ScreenToWorldPoint(referencePixel.transform.position);
        for(int i = 0;i < cloudLayers.Length; i++)
        {
            cloudLayers[i].Init(new Vector2(-Screen.width / 2f, worldSpacePixel.y), new Vector2(150 + Screen.width / 2, worldSpacePixel.y), false, Color.white, 0f);
        }

        if (Profile.preliminaryLanguage != string.Empty)
        {
            preselectedLanguage = Profile.preliminaryLanguage;
        }
        else
        {
            preselectedLanguage = Profile.PreloadLanguage();
        }

        if (preselectedLanguage != string.Empty)
        {
            // When the experimental translation file exists it overrides the chosen language,
            // loading that file under "en".
            if (File.Exists(Profile.EXPERIMENTAL_TRANSLATION_PATH))
            {
                Debug.Log("Setting experimental file");
                TranslationHandler.getInstance().SetLanguage("en", Profile.EXPERIMENTAL_TRANSLATION_PATH);
            }
            else
            {
                TranslationHandler.getInstance().SetLanguage(preselectedLanguage, null);
            }
        }
    }

    void Start()
    {
        asyncLoad = SceneManager.LoadSceneAsync("MainMenuScene");
        // Holding activation keeps the scene from switching before a language is chosen and a
        // button is pressed.
        asyncLoad.allowSceneActivation = false;
    }

    void Update()
    {
        // A window under 10 pixels in either dimension is reset to 1280x720 windowed.
        if (Screen.width < 10 || Screen.height < 10)
        {
            Screen.SetResolution(1280, 720, false);
        }

	    if (asyncLoad != null)
        {
            // Scales the 0 to 0.9 range onto 0 to 1. For example, progress 0.45 fills half the
            // bar.
            progressBarFront.fillAmount = asyncLoad.progress / FILL_AMOUNT_DONE;

            if (sceneLoaded()) //Wait for both the language to be selected, and the menu to be ready to go
            {
                if (languageSelected())
                {
                    // The bar being visible marks the first frame after both conditions hold;
                    // hiding its parent stops this branch from running again.
                    if (progressBarFront.gameObject.activeInHierarchy) //If we are here, and the progress bar is still visible, it's time to display the anyButtonPanel
                    {
                        progressBarFront.transform.parent.gameObject.SetActive(false);
                        anyButtonPanel.gameObject.SetActive(true);
                    }

                    if (anyButtonPanel.gameObject.activeInHierarchy)
                    {
                        // loadInProgress keeps the fade and the activation callback from being
                        // started more than once.
                        if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] != ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD && !loadInProgress) //Don't care about mouse
                        {
                            LoadingIndicator.Show();
                            anyButtonPanel.gameObject.SetActive(false);

                            loadInProgress = true;
                            SingletonTemplate<Fader>.instance.SetColor(Color.black);
                            SingletonTemplate<Fader>.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0f, 1f, 1f, true, delegate ()
                            {
                                asyncLoad.allowSceneActivation = true;
                            });
                        }
                    }
                }
                else
                {
                    // preselectedLanguage is fixed in Awake, so only a change to
                    // Profile.preliminaryLanguage can end this state; the menu is opened once and
                    // left open until then.
                    if (!languageChoiceMenu.gameObject.activeInHierarchy)
                    {
                        languageChoiceMenu.Show(null);
                    }
                }
            }
        }
    }

    bool sceneLoaded()
    {
        return (asyncLoad.progress >= FILL_AMOUNT_DONE);
    }

    bool languageSelected()
    {
        // Checks the static Profile field on every call, so a language assigned after Awake counts
        // here.
        return (preselectedLanguage != string.Empty || Profile.preliminaryLanguage != string.Empty);
    }

    private void OnDestroy()
    {
        // Clears the indicator that was shown when the fade began, once this scene is destroyed.
        LoadingIndicator.Hide();
    }
}
