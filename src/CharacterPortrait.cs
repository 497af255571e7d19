/*
 * Shows a character portrait chosen by key, using the same keys as the CharacterPortraitStrings
 * character constants. The image is sized to three times the sprite's pixel size.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterPortrait : MonoBehaviour
{
	public Image characterImage;

	public Sprite uncleSprite;

	public Sprite ashSprite;

	public Sprite carrotSprite;

	public Sprite carrotSpriteSad;

	public Sprite wisemanSprite;

	public Sprite yvoSprite;

	public Sprite oraSprite;

	public Sprite ianSprite;

	public Sprite neaSprite;

	public Sprite iraSprite;

	public Sprite iraSpriteGrumpy;

	public Sprite samSprite;

	public void Show(string key)
	{
		// An empty key hides the image and leaves its sprite and size unchanged.
		if (key == string.Empty)
		{
			characterImage.enabled = false;
			return;
		}
		characterImage.enabled = true;
		// An unknown key keeps the previously set sprite, but the image is still resized to that
		// sprite.
		switch (key)
		{
		case "ash":
			characterImage.sprite = ashSprite;
			break;
		case "uncle":
			characterImage.sprite = uncleSprite;
			break;
		case "carrot":
			characterImage.sprite = carrotSprite;
			break;
		case "sad_carrot":
			characterImage.sprite = carrotSpriteSad;
			break;
		case "wiseman":
			characterImage.sprite = wisemanSprite;
			break;
		case "yvo":
			characterImage.sprite = yvoSprite;
			break;
		case "ora":
			characterImage.sprite = oraSprite;
			break;
		case "ian":
			characterImage.sprite = ianSprite;
			break;
		case "nea":
			characterImage.sprite = neaSprite;
			break;
		case "ira":
			characterImage.sprite = iraSprite;
			break;
		case "ira_grumpy":
			characterImage.sprite = iraSpriteGrumpy;
			break;
		case "sam":
			characterImage.sprite = samSprite;
			break;
		}
		// For example, a 40x60 sprite rect gives a 120x180 size delta.
		characterImage.rectTransform.sizeDelta = new Vector2(characterImage.sprite.rect.width * 3f, characterImage.sprite.rect.height * 3f);
	}
}
