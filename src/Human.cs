/*
 * Drives a crew figure's sprite: each frame it faces right if it moved right since the last frame
 * and left otherwise, standing still included, and flips a carried crate with it. Crates are
 * handed over through Take and TakeItem.
 */
using UnityEngine;

//displays the boat's crew - activated when entering coldwild to have more crew is exposed
public class Human : MonoBehaviour
{
	//carried items - mimicking the character's in 1.008
	public class CarriedItem
	{
		public ResourceContainer.StoredItem itemData;
		public GameObject crateObject;
	}
	public CarriedItem carriedItem;

	private float lastX;

	public CarriedItem TakeItem()
	{
		// Hands the item back and clears it, so Update stops flipping a crate.
		CarriedItem returnItem = carriedItem;
		carriedItem = null;
		return returnItem;
	}
		
	public void Update()
	{
		if(lastX < transform.position.x)
		{
			this.transform.localScale = Vector3.one;

			if (carriedItem != null)
			{
				carriedItem.crateObject.transform.localScale = new Vector3(1.0f,1.0f);
			}
		}
		else
		{
			this.transform.localScale = new Vector3(-1.0f, 1.0f);
			if(carriedItem!=null)
			{
				carriedItem.crateObject.transform.localScale = new Vector3(-1.0f, 1.0f);
			}
		}
		lastX = transform.position.x;
	}

	public void Take(CarriedItem _carriedItem)
	{
		carriedItem = _carriedItem;
		carriedItem.crateObject.transform.SetParent(this.transform);
		// The crate draws one order above the figure; SetDrawOrder likewise puts a hat one above,
		// on the figure's layer.
		carriedItem.crateObject.GetComponent<SpriteRenderer>().sortingOrder = GetComponent<SpriteRenderer>().sortingOrder + 1;
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.gainSound, 0.95f, 1.05f, 0.25f);
	}

	public void SetDrawOrder(int drawOrder)
	{
		this.GetComponent<SpriteRenderer>().sortingOrder = drawOrder;
		Hat hat = GetComponentInChildren<Hat>();
		if(hat!=null)
		{
			hat.SetDrawOrder(drawOrder+1, this.GetComponent<SpriteRenderer>().sortingLayerID);
		}
	}
}
