using TMPro;
using UnityEngine;

// Fuel depot hover info: its name and the price of one unit of fuel
public class RefuelStationInfoDisplay : MonoBehaviour
{
	public TextMeshProUGUI header;
	public TextMeshProUGUI costPerFuel;

	public void Init(string _header, float _costPerFuel)
	{
		header.text = _header;
		costPerFuel.text = _costPerFuel.ToString();
	}
}
