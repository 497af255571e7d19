/*
 * Fills a panel with one pooled icon-and-amount entry per cost record, two per row beneath the
 * header, after sending earlier entries back to the pool and resizing the panel to fit the number
 * of rows.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceCostDisplays : MonoBehaviour {
    public TextMeshProUGUI header;
    public GameObject resourceDescPrefab;
    const float LINE_SIZE = 32;

    public int overrideLen = -1;

    public void Init(string _name, ResourceCostHint.ResourceCostRecord[] costs) {
        this.header.text = _name;

        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);

        int size = costs.Length;

        // The panel height is the header plus 32 for each row, rounded up, plus 12; five costs
        // give 2 * 32 + 32 = 96 plus header and margin.
        this.transform.localScale = Vector3.one;
        (this.transform as RectTransform).sizeDelta = new Vector2((this.transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y + ((size/2) * LINE_SIZE) + ((size%2) * LINE_SIZE) + 12);

        int curRec = 0;
        for (int i = 0; i < costs.Length; ++i) {
            ResourceCostHint.ResourceCostRecord record = costs[i];
            GameObject ng = ColdwildPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);
            // Item costs use their own icon, and any non-item id other than the ticket id shows
            // the gold coin.
            if(record.rType == ResourceCostHint.ResourceCostRecord.resType.item) {
                ng.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(record.id).icon);
            } else {
                switch (record.id) {
                    case ResourceCostHint.RESOURCE_TICKET_ID:
                        ng.GetComponent<InfoDayDisplay>().Set(UILookup.instance.ticketResource);
                        break;
                    default:
                        ng.GetComponent<InfoDayDisplay>().Set(UILookup.instance.goldCoinResource);
                        break;
                }
            }

            ng.GetComponentInChildren<TextMeshProUGUI>().text = record.amount.ToString();
            // Even entries sit in the left column and odd ones half the row width to the right
            // (135 with the default 270), each row one entry height lower; entry 3 lands at x 139
            // on the second row.
            ng.transform.SetParent(transform);
            (ng.transform as RectTransform).anchoredPosition = new Vector2(4 + ((overrideLen != -1 ? overrideLen : 270) / 2) * (curRec % 2), -(header.rectTransform.sizeDelta.y + (ng.transform as RectTransform).sizeDelta.y * (curRec / 2)));
            curRec++;
            ng.transform.localScale = Vector3.one;
            // The scale of the entry and of its direct children is forced to one after
            // reparenting.
            for (int u = 0; u < ng.transform.childCount; u++) {
                ng.transform.GetChild(u).transform.localScale = Vector3.one;
            }
        }

    }
}
