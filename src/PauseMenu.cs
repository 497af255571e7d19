using UnityEngine;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// This class is meant to manage the main pause menu. This allows you to either
/// continue back to the game or return to the main menu. It also gives access
/// to the settings menu.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    public Canvas canvas;
    public SettingsMenu settingsMenu;

    /// <summary>
    /// Blocks Continue and Quit while a menu transition is running, and stays set for good once
    /// Quit starts.
    /// </summary>
    private bool actionTaken = false;

    //When the user activates the pause menu
    public void Show()
    {
        // Set before the slide-in so Continue and Quit are ignored until the open callback clears
        // it.
        actionTaken = true;
        // Time.timeScale is global, so it stays at 0 until Close or Quit sets it back to 1.
        Time.timeScale = 0f;
        // The indicator is hidden during the slide-in and restored at full scale in the open
        // callback.
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0,-1500f), () =>
        {
            menu.selectionIndicator.transform.localScale = Vector3.one;
            menu.RefreshIndicator();
            actionTaken = false;
        });
    }

    //When the user chooses to exit the pause menu, return game to action
    public void Continue()
    {
        if (!actionTaken)
        {
            Close();
        }
    }

    //When the user chooses to return to the main menu, the game fades out and quits the
    //level
    public void Quit()
    {
        if (!actionTaken)
        {
            // Never cleared here, so further Continue or Quit presses do nothing while the fade
            // and scene load run.
            actionTaken = true;
            Fader.instance.SetColor(Color.black);
            UnityEvent fadeComplete = new UnityEvent();
            LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
            // timeScale must go back to 1 before loading the main menu scene, or that scene would
            // start with time frozen.
            fadeComplete.AddListener(delegate { EffectDirector.activeDirector.HideHint(); Time.timeScale = 1; UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MainMenuScene"); MusicHandler.currentHandler.FadeOutMusic(0.5f); });
            // The scene load sits in fadeComplete rather than being called directly, so it waits
            // on the fade.
            Fader.instance.Fade((RectTransform)canvas.transform, 0, 1, 1, true, fadeComplete);
        }
    }

    private delegate void OnActionTaken();

    private void Close(OnActionTaken action=null)
    {
        // Input is turned off before the slide-out so no option can fire while the menu leaves.
        menu.interactable = false;
        actionTaken = true;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500f), () =>
        {
            actionTaken = false;
            // Time resumes only after the close finishes, and before the optional follow-up runs.
            Time.timeScale = 1;
            if (action != null) action();
        }, 0.33f, true, true);
    }

    /// <summary>
    /// Move to settings menu instead
    /// </summary>
    public void OpenSettings()
    {
        // Closes the menu's parent, then opens settings only from the close callback so the two
        // transitions never overlap.
        MenuManager.CloseWithOverlay(menu.transform.parent.gameObject, menu.gameObject, menu, new Vector2(0,-1500), ()=>
        {
            MenuManager.OpenWithOverlay(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu, new Vector2(0, -1500), () => {
                settingsMenu.menu.selectionIndicator.gameObject.SetActive(true);
                settingsMenu.Init(CloseSettings);
                settingsMenu.menu.RefreshIndicator();
            });
            // Hidden as soon as the settings open starts, and re-enabled in its callback after
            // Init.
            settingsMenu.menu.selectionIndicator.gameObject.SetActive(false);
        }, 0.33f, true, true);
    }

    public void CloseSettings()
    {
        BackToMainMenu(settingsMenu.gameObject, settingsMenu.menu.gameObject, settingsMenu.menu);
    }

    /// <summary>
    /// Despite the name, this reopens the pause menu, not the main menu scene.
    /// </summary>
    public void BackToMainMenu(GameObject closedMenuOverlay, GameObject menuContainer, GamepadMultiRowMenu closedMenu)
    {
        MenuManager.CloseWithOverlay(closedMenuOverlay, menuContainer, closedMenu, new Vector2(0, -1500f), () =>
        {
            //go back to showing the pause menu
            MenuManager.OpenWithOverlay(menu.transform.parent.gameObject, menu.gameObject, menu, new Vector2(0,-1500f), ()=>
            {
                menu.selectionIndicator.gameObject.SetActive(true);
                menu.RefreshIndicator();
            });
            menu.selectionIndicator.gameObject.SetActive(false);
        }, 0.33f, true, true);
    }
}
