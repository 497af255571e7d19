/*
 * Sets the three text fields of a company office info panel from already formatted strings.
 */
using TMPro;
using UnityEngine;

public class CompanyOfficeDisplay : MonoBehaviour
{
	public TextMeshProUGUI header;

	public TextMeshProUGUI caravanAmount;

	public TextMeshProUGUI unusedShips;

	public void Init(string _header, string _caravanAmount, string _unusedShips)
	{
		header.text = _header;
		caravanAmount.text = _caravanAmount;
		unusedShips.text = _unusedShips;
	}
}
