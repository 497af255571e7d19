/*
 * Writes a header and body string into the hint panel's two TextMeshPro labels.
 */
using UnityEngine;
using TMPro;

public class BasicHint : MonoBehaviour
{
	public TextMeshProUGUI text;
	public TextMeshProUGUI header;

	public void ShowHint(string _header, string _text)
	{
		header.text = _header;
		text.text = _text;
	}

	public void HideHint()
	{

	}

}
