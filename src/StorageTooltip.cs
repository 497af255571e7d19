/*
 * Sets a tooltip's header text and additional-info text.
 */
using UnityEngine;
using TMPro;

public class StorageTooltip : MonoBehaviour 
{
	public TextMeshProUGUI header;
	public TextMeshProUGUI additionalInfo;

	public void Set(string _header, string _additionalInfo)
	{
		header.text = _header;
		additionalInfo.text = _additionalInfo;
	}

}
