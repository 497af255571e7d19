using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Trade post info shown beside the exchange: the day its goods refresh and how good each item's price looks from the prices known so far
public class TradePostMapSceneInfoDisplay : MonoBehaviour
{
	public TextMeshProUGUI header;
	public Image refreshDayImage;
	public Sprite[] daySprites;
	public Image[] itemIcons;
	public Image[] priceIcons;
	public Sprite[] priceSprites;

	public void Init(TradePostTileStruct tile, PriceDiscovery priceDiscovery)
	{
		header.text = BuildingProcessor.FormatTitle(tile);
		refreshDayImage.sprite = daySprites[tile.refreshDay];
		for (int i = 0; i < itemIcons.Length; i++)
		{
			itemIcons[i].gameObject.SetActive(i < tile.tradeableItems.Length);
			if (i < tile.tradeableItems.Length)
			{
				TradePostTileStruct.ItemSaleRecord item = tile.tradeableItems[i];
				itemIcons[i].sprite = ResourceLoader.activeLoader.GetResource(item.key).icon;
				priceIcons[i].sprite = priceSprites[priceDiscovery.GetPerceivedPriceIndex(item.key, item.priceIndex)];
			}
		}
	}
}
