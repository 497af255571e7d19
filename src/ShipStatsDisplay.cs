/*
 * Fills a panel of ship stat labels and can compare each stat against a second ship.
 * addComparisonColor colours a stat when it is better or worse than the other ship's, and the
 * other ship's value is appended in parentheses. When an adjusted price is given, the price line
 * shows the discount percentage.
 */
using UnityEngine;
using TMPro;

public class ShipStatsDisplay : MonoBehaviour {
	public TextMeshProUGUI shipSize, maxShipFuel, fuelConsumption, storageSize, necessaryCrewSize, maxCrewSize, maxUpgradeSlots, maxSpeed, goldCost;

	/// <summary>
	/// Rounds to two decimals, so 1.236 becomes 1.24.
	/// </summary>
	float formatFuel (float fuel) {
		return Mathf.Round (fuel * 100f) / 100f;
	}
	public void Set (ShipData original, ShipData comparedWith, int adjustedPrice = -1) {
		bool isFullCheck = false;
		// Without a second ship, the ship is compared with itself, so no stat is coloured and no
		// values in parentheses are added.
		if (comparedWith == null) {
			isFullCheck = true;
			comparedWith = original;
		}
		//display ship stats in here
		shipSize.text = TranslationHandler.Translate (ShipData.ShipTypeToSizeString (original.shipType));
		maxShipFuel.text = string.Format (
			TranslationHandler.Translate ("ship_max_fuel"), 
			addComparisonColor (
				Mathf.RoundToInt (comparedWith.maxFuel),
				Mathf.RoundToInt (original.maxFuel),
				Mathf.Round (original.maxFuel).ToString ()
			)
		);
		// The arguments are swapped here so that lower consumption is coloured as an improvement.
		// Values are rounded to whole numbers before comparing, so 0.3 and 0.4 both become 0 and
		// get no colour.
		fuelConsumption.text = string.Format (
			TranslationHandler.Translate ("ship_fuel_per_second"),
			addComparisonColor (
				Mathf.RoundToInt (original.getBaseConsumptionPerSecond ()),
				Mathf.RoundToInt (comparedWith.getBaseConsumptionPerSecond ()),
				formatFuel (original.getBaseConsumptionPerSecond ()).ToString ()
			)
		);
		storageSize.text = string.Format (
			TranslationHandler.Translate ("ship_storage_size"),
			addComparisonColor (
				comparedWith.mainShipContainer.storageCapacity,
				original.mainShipContainer.storageCapacity,
				original.mainShipContainer.storageCapacity.ToString ()
			)
		);
		necessaryCrewSize.text = string.Format (
			TranslationHandler.Translate ("ship_necessary_people_size"),
			addComparisonColor (
				comparedWith.optimalCrew,
				original.optimalCrew,
				original.optimalCrew.ToString ()
			)
		);
		maxCrewSize.text = string.Format (
			TranslationHandler.Translate ("ship_max_people_size"),
			addComparisonColor (
				comparedWith.maxCrew,
				original.maxCrew,
				original.maxCrew.ToString ()
			)
		);
		maxUpgradeSlots.text = string.Format (
			TranslationHandler.Translate ("ship_max_module_slots"),
			addComparisonColor (
				comparedWith.addonSlotAmount,
				original.addonSlotAmount,
				original.addonSlotAmount.ToString ()
			)
		);
		maxSpeed.text = string.Format (
			TranslationHandler.Translate ("ship_max_speed"),
			addComparisonColor (
				Mathf.RoundToInt (comparedWith.shipSpeed),
				Mathf.RoundToInt (original.shipSpeed),
				Mathf.RoundToInt (original.shipSpeed).ToString ()
			)
		);
		// -1 means no adjusted price was given, so the base price is shown plainly.
		if (adjustedPrice == -1) {
			goldCost.text = original.shipPrice.ToString ();
		} else {
			// An adjusted 700 on a 1000 base gives 100 - 70 = 30 percent off, and 850 gives 15; a
			// result of 0 shows the normal price text.
			int discountPct = Mathf.RoundToInt (100f - (adjustedPrice / (float)original.shipPrice * 100f));
			if (discountPct == 0) {
				goldCost.text = string.Format (
					TranslationHandler.Translate ("price_normal"),
					adjustedPrice
				);
			} else {
				goldCost.text = string.Format (
					TranslationHandler.Translate ("price_x_off"),
					adjustedPrice, 
					discountPct
				);
			}
		}

		if (!isFullCheck) {
			maxShipFuel.text += " (" + formatFuel (comparedWith.maxFuel) + ")";
			fuelConsumption.text += " (" + formatFuel (comparedWith.getBaseConsumptionPerSecond()) + ")";
			storageSize.text += " (" + comparedWith.mainShipContainer.storageCapacity + ")";
			necessaryCrewSize.text += " (" + comparedWith.optimalCrew + ")";
			maxCrewSize.text += " (" + comparedWith.maxCrew + ")";
			maxUpgradeSlots.text += " (" + comparedWith.addonSlotAmount + ")";
			maxSpeed.text += " (" + Mathf.RoundToInt (comparedWith.shipSpeed) + ")";
		}
	}
	/// <summary>
	/// Wraps str in one colour when the value fell from oldStatValue to newStatValue, in another
	/// when it rose, and leaves it plain when they are equal.
	/// </summary>
	string addComparisonColor (int oldStatValue, int newStatValue, string str) {
		if (oldStatValue > newStatValue) {
			return "<color=#c1354b>" + str + "</color>";
		} else if (newStatValue > oldStatValue) {
			return "<color=#298757>" + str + "</color>";
		}
		return str;
	}
}
