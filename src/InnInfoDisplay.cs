/*
 * Fills an inn panel: header and reputation text as given, and bread and juice lines formatted
 * with the remaining amount, InnTileStruct's maximum and its consumption. Init takes juice before
 * bread.
 */
using UnityEngine;
using TMPro;

//displays the data usually showed on the building processor
public class InnInfoDisplay : MonoBehaviour
{
	public TextMeshProUGUI header;
	public TextMeshProUGUI breadLeft;
	public TextMeshProUGUI juiceLeft;
	public TextMeshProUGUI reputation;

	public void Init(string _header, int juiceRemains, int breadRemains, string repString)
	{
		header.text = _header;
		breadLeft.text = string.Format(TranslationHandler.Translate("inn_bread_left"), breadRemains, InnTileStruct.MAX_BREAD, InnTileStruct.BREAD_CONSUMPTION);
		juiceLeft.text = string.Format(TranslationHandler.Translate("inn_juice_left"), juiceRemains, InnTileStruct.MAX_JUICE, InnTileStruct.JUICE_CONSUMPTION);
		reputation.text = repString;
	}
}
