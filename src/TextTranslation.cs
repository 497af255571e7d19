/*
 * On start, translates the text already on this object's Text, or its TMP_Text if there is no
 * Text, using the current text as the key. Literal backslash-n sequences become real line breaks.
 * Legacy Text converts them only when replaceEnterChars is set, while TMP text always converts
 * them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TextTranslation : MonoBehaviour
{
	Text currentText;
	TMP_Text currentTextTmp;
    public bool replaceEnterChars;
	void Start ()
    {
		currentText = GetComponent<Text>();

		// The legacy Text component is preferred; TMP_Text is looked up only when there is no
		// Text.
		if (currentText == null)
		{
			currentTextTmp = GetComponent<TMP_Text>();
		}

		if (replaceEnterChars)
		{
			if (currentText != null)
			{
				currentText.text = TranslationHandler.Translate(currentText.text).Replace("\\n", "\n");
			}
			else if (currentTextTmp != null)
			{
				currentTextTmp.text = TranslationHandler.Translate(currentTextTmp.text).Replace("\\n", "\n");
			}
		}
		else
		{
			if (currentText != null)
			{
				currentText.text = TranslationHandler.Translate(currentText.text);
			}
			else if (currentTextTmp != null)
			{
				currentTextTmp.text = TranslationHandler.Translate(currentTextTmp.text).Replace("\\n","\n");
			}
		}
    }
}
