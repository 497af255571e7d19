/*
 * Lets the player pick a language, applies it to the translation handler and the profile, then
 * loads the loading scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LanguageChoiceMenu : MonoBehaviour {

  public GamepadMultiRowMenu menu;

  public GameObject container;

  private Util.VoidCallback onDoneCallback;

  private bool done;

  public void Show(Util.VoidCallback _oDoneCb) {
    MenuManager.OpenWithOverlay(gameObject, container, menu, new Vector2(0, -1500.0f), null, Vector2.zero, true, false);
    onDoneCallback = _oDoneCb;
  }

  public void Close() {
    // The done flag makes the callback and the scene load happen once, however often Close is
    // called; the flag is never reset.
    if (!done) {
      done = true;

      if (onDoneCallback != null) {
        onDoneCallback();
      }

      SceneManager.LoadScene("LoadingScene");
    }
  }

  public void SelectLanguage(string lang) {
    Profile.preliminaryLanguage = lang;

    TranslationHandler.getInstance().SetLanguage(lang);

    Debug.Log("Setting language " + lang);

    Close();
  }

}
