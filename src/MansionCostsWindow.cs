/*
 * Fills one icon slot per cost with the resource's icon and amount, and colours the amount by
 * whether the player holds enough. Slots left over are hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Costs of the mansion design changes, each colored by whether the player (gold, tickets, ship and mansion storage) can pay it
public class MansionCostsWindow : MonoBehaviour
{
	public Image[] costImages;
	public Sprite coinSprite;
	public Sprite ticketSprite;
	public Color affordableColor = Color.white;
	public Color cannotAffordColor = Color.red;

	public void Show(Dictionary<string, ResourceCostHint.ResourceCostRecord> costs, ResourceContainer shipStorage, ResourceContainer mansionStorage)
	{
		gameObject.SetActive(true);
		ResourceHolder resources = Profile.getInstance().activeSession.resources;
		int i = 0;
		if (costs != null)
		{
			// Costs beyond the number of slots are not shown, and a null costs dictionary just
			// hides every slot.
			foreach (ResourceCostHint.ResourceCostRecord cost in costs.Values)
			{
				if (i >= costImages.Length)
					break;
				int owned;
				if (cost.rType == ResourceCostHint.ResourceCostRecord.resType.item)
				{
					costImages[i].sprite = ResourceLoader.activeLoader.GetResource(cost.id).icon;
					// Items count across both storages, so 3 on the ship and 4 in the mansion
					// cover a cost of 7.
					owned = shipStorage.CountAmount(cost.id) + mansionStorage.CountAmount(cost.id);
				}
				else if (cost.id == ResourceCostHint.RESOURCE_TICKET_ID)
				{
					costImages[i].sprite = ticketSprite;
					owned = resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET);
				}
				else
				{
					costImages[i].sprite = coinSprite;
					owned = resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
				}
				costImages[i].gameObject.SetActive(true);
				TextMeshProUGUI amountText = costImages[i].GetComponentInChildren<TextMeshProUGUI>();
				amountText.text = cost.amount.ToString();
				// Equal counts as affordable: owning exactly the cost shows affordableColor.
				amountText.color = owned >= cost.amount ? affordableColor : cannotAffordColor;
				i++;
			}
		}
		// Continues from the first unused slot, so slots filled by a longer earlier list get
		// hidden.
		for (; i < costImages.Length; i++)
		{
			costImages[i].gameObject.SetActive(false);
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
