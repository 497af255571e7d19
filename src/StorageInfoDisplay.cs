/*
 * Fills a storage info panel with the storage name and one icon-and-amount entry per occupied
 * slot. Entries are laid out in two columns, and the panel's height is resized to fit the rows.
 */
using UnityEngine;
using TMPro;

public class StorageInfoDisplay : MonoBehaviour 
{
    public TextMeshProUGUI name;
	public GameObject descriptionPrefab;
	public void Init(ResourceContainer inventory, string _name)
	{
        this.name.text = _name;
        // Existing InfoDayDisplay children are handed to Util.ReturnAllChildrenOfType before new
        // entries are built, so repeated Init calls start from this state.
        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);
        // Counts occupied slots only; empty slots add neither height nor gaps.
        int stackSize = 0;
        for(int i = 0; i < inventory.storageCapacity; i++)
        {
            if(inventory.GetItemAt(i) != null)
				stackSize += 1;
        }
        transform.localScale = new Vector3(1,1,1);
		((RectTransform)transform).sizeDelta = new Vector2(((RectTransform)transform).sizeDelta.x,  this.name.rectTransform.sizeDelta.y + stackSize / 2 * 32 + (stackSize % 2) * 32 + 12);
        int itemsAdded = 0;
		for (int i = 0; i < inventory.storageCapacity; i++) 
		{
            ResourceContainer.StoredItem item = inventory.GetItemAt(i);
            if(item != null)
            {
				GameObject resultObj = ColdwildPoolManager.Create(descriptionPrefab, Vector3.zero, Quaternion.identity);
                resultObj.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(item.key).icon);
                // The amount's digits are passed through TranslationHandler before display.
                resultObj.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate(item.amount.ToString());
			    resultObj.transform.SetParent(this.transform);
			    ((RectTransform)resultObj.transform).anchoredPosition = new Vector2(4 + (135) * (itemsAdded % 2), -(this.name.rectTransform.sizeDelta.y + ((RectTransform)resultObj.transform).sizeDelta.y * (itemsAdded/2)));
			    itemsAdded += 1;
			    // SetParent keeps world scale by default, which can change localScale, so the
			    // entry and its direct children are reset to 1.
			    resultObj.transform.localScale = new Vector3(1, 1, 1);
			    for (int j = 0; j < resultObj.transform.childCount; j++)
				    resultObj.transform.GetChild(j).transform.localScale = new Vector3(1, 1, 1);
            }
		}
    }
}
