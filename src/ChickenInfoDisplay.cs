/*
 * Fills a building info panel from a chicken tile's state. While the tile waits for a chicken, it
 * shows the nest header and, depending on the stage, a delivery request or a hatching bar. Once a
 * chicken is present, it shows egg progress, eggs stored and wheat left. The wheat icon is turned
 * off in each handled case.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChickenInfoDisplay : MonoBehaviour
{
	public TextMeshProUGUI header;

	public Image wheatIcon;

	public TextMeshProUGUI wheatLeft;

	public GameObject statusBar;

	public Image barFill;

	public TextMeshProUGUI barStatus;

	public void Init(ShipWreckChickenTileStruct tile)
	{
		if (tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.WAITING_FOR_CHICKEN)
		{
			header.text = TranslationHandler.Translate("chicken_nest");
			switch (tile.chickenStage)
			{
			case ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_EGG:
				statusBar.gameObject.SetActive(value: false);
				barStatus.gameObject.SetActive(value: false);
				wheatIcon.enabled = false;
				wheatLeft.text = TranslationHandler.Translate("deliver_egg");
				break;
			case ShipWreckChickenTileStruct.CHICKEN_STAGE.NEEDS_WHEAT:
				statusBar.gameObject.SetActive(value: false);
				barStatus.gameObject.SetActive(value: false);
				wheatIcon.enabled = false;
				wheatLeft.text = string.Format(TranslationHandler.Translate("deliver_x_wheat_for_egg_prep"), 100);
				break;
			case ShipWreckChickenTileStruct.CHICKEN_STAGE.GROWING:
				statusBar.gameObject.SetActive(value: true);
				barStatus.gameObject.SetActive(value: true);
				wheatIcon.enabled = false;
				wheatLeft.text = TranslationHandler.Translate("hatching_in_progress");
				// Growth is shown as a fraction of 15, so growth 6 fills the bar to 0.4.
				barFill.fillAmount = tile.chickenGrowth / 15f;
				barStatus.text = TranslationHandler.Translate("growth");
				break;
			}
		}
		else if (tile.status == ShipWreckChickenTileStruct.ISLAND_STATUS.CHICKEN)
		{
			header.text = TranslationHandler.Translate("chicken_chi");
			statusBar.gameObject.SetActive(value: true);
			barStatus.gameObject.SetActive(value: true);
			wheatIcon.enabled = false;
			// Egg progress is shown out of 30, so an eggCompletion of 15 gives half a bar.
			barFill.fillAmount = tile.eggCompletion / 30f;
			barStatus.text = string.Format(TranslationHandler.Translate("egg_amount"), tile.eggsStored);
			// wheatStored, 15 and 1 fill the {0}, {1} and {2} slots of the translated text.
			wheatLeft.text = string.Format(TranslationHandler.Translate("wheat_left"), tile.wheatStored, 15, 1);
		}
	}
}
