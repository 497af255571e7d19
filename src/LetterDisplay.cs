/*
 * Shows a mail letter in an overlay menu. On close, it marks the letter read and flies a letter
 * icon toward the quest button.
 */
using UnityEngine;
using UnityEngine.UI;

public class LetterDisplay : MonoBehaviour {
  
  public GamepadMultiRowMenu choiceMenu;

  public TMPro.TextMeshProUGUI letterText;

  public TMPro.TextMeshProUGUI letterSignature;

  public Image rewardImage;

  public Sprite letterSprite;

  public AudioClip mailOpenSound;

  private float basePos;

  private Mail mail;

  public void Show(Mail _mail) {
    mail = _mail;

    MenuManager.OpenWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0.0f, -1500.0f), delegate {
      MusicHandler.currentHandler.PlayAudio(mailOpenSound);
    }, new Vector2(0.0f, 0.0f), true);

    // The mail key must be present in LETTER_VARIANTS, otherwise the dictionary lookup throws.
    letterText.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[mail.key].text_key);
    letterSignature.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[mail.key].from_name);
  }

  public void Hide() {
    // Hide relies on Show having run first, since mail is only set there; mail that is already
    // read is not read again.
    if (!mail.wasRead) {
      Profile.getInstance().activeSession.ReadMail(mail);
    }

    EffectDirector.activeDirector.ItemGainedEffect(letterText.transform.position, ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.transform.position + new Vector3(-32, 32), letterSprite, Vector3.one * 2.0f);
    MenuManager.CloseWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0, -1500.0f), null, 0.33f, false, true);
  }

}
