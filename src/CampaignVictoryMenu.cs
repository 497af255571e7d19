/*
 * Plays the campaign ending as a slideshow. Show hides two scene objects, opens the menu overlay,
 * starts the ending music and, after the background fade, calls NextFrame. Each frame crossfades
 * to its sprite and types out its translated quote; three seconds after the text finishes, it
 * calls NextFrame again. The chain runs itself until the quotes run out, then BackToMenu loads the
 * main menu.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class CampaignVictoryMenu : MonoBehaviour
{
	public GamepadMultiRowMenu menu;
	private GraduallyFillingText activeText;
	private Player inputHandler;

	private const float NEXT_FRAME_DELAY = 5f;

	public Image targetImage;
	public GraduallyFillingText fillText;
	public Sprite[] endingSprites;
	public string[] endingTextQuotes;
	public AudioClip endingMusic;

	/// <summary>
	/// Starting at -1 means the first NextFrame call shows index 0.
	/// </summary>
	int frame = -1; // intro is sprite 0

    private void Update()
    {
        // Holding the cancel button runs the game at triple speed, which also speeds up the
        // slideshow's scaled-time waits and fades.
        if (inputHandler.GetButton(PlayerInputAxes.GetCancelButtonName()))
        {
            Time.timeScale = 3f;
        }
		else
        {
            Time.timeScale = 1f;
        }
    }

    void NextFrame()
	{
		frame++;

		// The quote count, not the sprite count, decides how many frames play; a missing or null
		// sprite for a frame just hides the image.
		if(frame >= endingTextQuotes.Length)
		{
			MusicHandler.currentHandler.FadeOutMusic(4f);
			FadeUtil.FadeOutBg(this.gameObject, 0.25f, 1, 0.8f, null);
			DOTween.Sequence().AppendInterval(4f).AppendCallback(() => BackToMenu());
			return;
		}

		if(frame < endingSprites.Length && endingSprites[frame] != null)
        {
			// The lambda reads the frame field when the fade-out completes, not when it is
			// scheduled.
			DOTweenModuleUI.DOFade(targetImage, 0f, 0.5f).OnComplete(() => { targetImage.sprite = endingSprites[frame]; DOTweenModuleUI.DOFade(targetImage, 1f, 0.5f); });
        }
        else
        {
			DOTweenModuleUI.DOFade(targetImage, 0f, 0.5f);
			// With no picture for this frame, the text is moved up by 240 units.
			DOTweenModuleUI.DOAnchorPosY((fillText.transform as RectTransform), (fillText.transform as RectTransform).anchoredPosition.y + 240, 0.5f);
        }

		fillText.Init(TranslationHandler.Translate(endingTextQuotes[frame]), false, () => DOTween.Sequence().AppendInterval(3f).AppendCallback(() => NextFrame()), 0.041666668f);
	}

	public void Show()
	{
		// inputHandler is set only here, so Update needs Show to have run before it reads the
		// cancel button.
		inputHandler = ReInput.players.GetPlayer(0);

		GameObject.Find("BottomMenu").SetActive(false);
		GameObject.Find("ResourceHolder").SetActive(false);

		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500), () => {
			MusicHandler.currentHandler.PlayMusic(endingMusic, 1f, true, 1.5f);
			FadeUtil.FadeOutBg(gameObject, 1.5f, 0.9f, 0.5f, () =>
			{
                NextFrame();
            });
		});
	}

	public void BackToMenu()
	{
		// Marks the current map's win condition as triggered before leaving for the main menu.
		Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition.triggered = true;
		LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
		UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenuScene");
        MusicHandler.currentHandler.FadeOutMusic(0.5f);
    }
}
