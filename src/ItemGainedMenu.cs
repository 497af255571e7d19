using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Chooses which item to display, since there is no easy way to provide i.e. a seed sprite in inventory
/// </summary>
public class ItemGainedMenu : MonoBehaviour {

  public GamepadMultiRowMenu choiceMenu;

	/// <summary>
	/// The rotating background.
	/// </summary>
	public GameObject rotatingBg;

  /// <summary>
  /// The gained item image.
  /// </summary>
  public Image gainedItemImage;

	/// <summary>
	/// The item gained sound.
	/// </summary>
	public AudioClip itemGainedSound;

	/// <summary>
	/// The duduk sprite.
	/// </summary>
	public Sprite dudukSprite;

	/// <summary>
	/// The egg sprite.
	/// </summary>
	public Sprite eggSprite;

	/// <summary>
	/// The A sprite.
	/// </summary>
	public Sprite scrollASprite;

	/// <summary>
	/// The B sprite.
	/// </summary>
	public Sprite scrollBSprite;

	/// <summary>
	/// The C sprite.
	/// </summary>
	public Sprite scrollCSprite;

	/// <summary>
	/// The seed1 sprite.
	/// </summary>
	public Sprite seed1Sprite;

	/// <summary>
	/// The seed2 sprite.
	/// </summary>
	public Sprite seed2Sprite;


	/// <summary>
	/// The seed3 sprite.
	/// </summary>
	public Sprite seed3Sprite;

	/// <summary>
	/// The seed4 sprite.
	/// </summary>
	public Sprite seed4Sprite;

	/// <summary>
	/// The seed5 sprite.
	/// </summary>
	public Sprite seed5Sprite;

	/// <summary>
	/// The seed6 sprite.
	/// </summary>
	public Sprite seed6Sprite;

  private float basePos;

  private bool fallDone;

  private Util.VoidCallback onComplete;

  /// <summary>
  /// Show this menu.
  /// </summary>
  /// <param name="chosenSprite">Chosen sprite.</param>
  public void Show(Sprite chosenSprite, Util.VoidCallback _onComplete = null) {
    
    MenuManager.OpenWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0.0f, -1500.0f), delegate {
			MusicHandler.currentHandler.PlayAudio(itemGainedSound);
    }, new Vector2(0.0f, 0.0f), true);

    fallDone = false;

    // The menu stays at zero scale until the item has finished falling. The tween's completion
    // then grows it.
    choiceMenu.transform.localScale = Vector3.zero;

    // basePos is read before the image is moved up. Update bobs around this position and Hide
    // snaps back to it.
    basePos = gainedItemImage.rectTransform.anchoredPosition.y;
    gainedItemImage.rectTransform.anchoredPosition = new Vector2(gainedItemImage.rectTransform.anchoredPosition.x, Screen.height / 2);
    gainedItemImage.rectTransform.DOAnchorPosY(basePos, 0.8f).OnComplete(delegate {
      choiceMenu.transform.DOScale(1.0f, 0.4f);
      fallDone = true;
    }).SetEase(Ease.InSine);

		rotatingBg.transform.DOScale(1.0f, 0.5f);
		// This runs after the tween is created and still works, because DOTween reads a tween's
		// start value when the tween starts.
		rotatingBg.transform.localScale = Vector3.zero;

		gainedItemImage.sprite = chosenSprite;

    onComplete = _onComplete;

    // Scale item to fit inside 400x400 frame
    // Start by doubling its size
    int x = Mathf.RoundToInt(chosenSprite.rect.width) * 2;
    // The doubled size is halved until neither side exceeds 400. Example: 500x300 becomes
    // 1000x600, then 500x300, then 250x150. Integer halving can shift the aspect ratio by a pixel
    // on odd sizes.
    int y = Mathf.RoundToInt(chosenSprite.rect.height) * 2;

    while (x > 400 || y > 400) {
      x = x / 2;
      y = y / 2;
    }

    gainedItemImage.rectTransform.sizeDelta = new Vector2(x,y);
	}

	/// <summary>
	/// The bob of 5 units and the background pulse of 0.9 to 1.1 follow real time, so they continue
	/// at a time scale of 0. The rotation uses deltaTime and stops.
	/// </summary>
	void Update() {
		rotatingBg.transform.Rotate(0.0f, 0.0f, 15.0f * Time.deltaTime);
    if (fallDone) {
      gainedItemImage.rectTransform.anchoredPosition = new Vector2(gainedItemImage.rectTransform.anchoredPosition.x, basePos + Mathf.Sin(Time.realtimeSinceStartup) * 5.0f);
      float scale = 1.0f + Mathf.Sin(Time.realtimeSinceStartup) * 0.1f;
      rotatingBg.transform.localScale = new Vector3(scale, scale);
    }
	}

  public void Hide() {
    EffectDirector.activeDirector.ItemGainedEffect(gainedItemImage.transform.position, ResourceGatheringSceneControls.instance.bottomActionMenu.questButton.transform.position + new Vector3(-32,32), gainedItemImage.sprite, Vector3.one * 2.0f);
    gainedItemImage.DOComplete();
    // Snapping to basePos keeps the next Show from taking a mid-bob height as its resting
    // position.
    gainedItemImage.rectTransform.anchoredPosition = new Vector2(gainedItemImage.rectTransform.anchoredPosition.x, basePos);
    MenuManager.CloseWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, new Vector2(0, -1500.0f), delegate {
      if (onComplete != null) {
        onComplete();
      }
    }, 0.33f, false, true);
  }

}
