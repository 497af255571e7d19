/*
 * Activates its object and writes the given ship's current, optimal and maximum crew counts into
 * three text fields.
 */
using UnityEngine;
using TMPro;

//UI to display the crew count clearly
public class HumanDisplayUI : MonoBehaviour
{
	public TextMeshProUGUI crewOnBoard;
	public TextMeshProUGUI crewNeeded;
	public TextMeshProUGUI crewMax;

	public void Init(ShipData activeShip)
	{
		this.gameObject.SetActive(true);
		crewOnBoard.text = activeShip.crew.ToString();
		crewNeeded.text = activeShip.optimalCrew.ToString();
		crewMax.text = activeShip.maxCrew.ToString();
	}
}
