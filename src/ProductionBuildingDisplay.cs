/*
 * Fills a panel with a name header, an optional translated subheader and one pooled
 * icon-and-amount entry per resource record, laid out in a grid of itemsPerLine columns. Init
 * first calls Util.ReturnAllChildrenOfType on existing InfoDayDisplay children. It then sets its
 * own height from the record count and creates, labels and positions each entry below the header
 * area. A null costs array yields a header-only panel.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProductionBuildingDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI subheader;

    public GameObject resourceDescPrefab;

    private const float LINE_SIZE = 32.0f;
    private const float GAP_SIZE = 6.0f;

    public int itemsPerLine = 2;

    public void Init(string _name, ResourceCostHint.ResourceCostRecord[] costs)
    {
        header.text = _name;
        // The subheader height is added to the offsets only when a subheader exists.
        float subheaderOffset = 0.0f;
        if (subheader != null)
        {
            subheader.text = TranslationHandler.Translate("goods_produced");
            subheaderOffset = subheader.rectTransform.sizeDelta.y;
        }

        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);

        int costsCount = 0;
        if (costs != null)
        {
            costsCount = costs.Length;
        }
        // After the scale reset, the height becomes gap + header + subheader + (count /
        // itemsPerLine) * 32 + (count % itemsPerLine) * 32 + 12. For example, 5 costs at 2 per
        // line add 64 + 32 = 96.
        transform.localScale = Vector3.one;
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, GAP_SIZE + header.rectTransform.sizeDelta.y + subheaderOffset + (costsCount / itemsPerLine * LINE_SIZE) + (costsCount % itemsPerLine * LINE_SIZE) + 12.0f);

        // Counts placed entries and drives the column (ii % itemsPerLine) and row (ii /
        // itemsPerLine).
        int ii = 0;
        if (costs != null)
        {
            for (int i = 0; i < costs.Length; i++)
            {
                ResourceCostHint.ResourceCostRecord rec = costs[i];
                GameObject newItem = ColdwildPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);
                // Item records use the loaded resource icon; otherwise id "guild_ticket" gets the
                // ticket icon and any other id gets the gold coin icon.
                if (rec.rType == ResourceCostHint.ResourceCostRecord.resType.item)
                {
                    newItem.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(rec.id).icon);
                }
                else
                {
                    switch (rec.id)
                    {
                        case "guild_ticket":
                            newItem.GetComponent<InfoDayDisplay>().Set(UILookup.instance.ticketResource);
                            break;
                        default:
                            newItem.GetComponent<InfoDayDisplay>().Set(UILookup.instance.goldCoinResource);
                            break;
                    }
                }
                // An amount of zero shows the translated "off" text instead of a per-day count.
                if (rec.amount == 0)
                {
                    newItem.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("off");
                }
                else
                {
                    newItem.GetComponentInChildren<TextMeshProUGUI>().text = string.Format(TranslationHandler.Translate("per_day_counter"), rec.amount.ToString());
                }
                // After parenting, x = 4 + (270 / itemsPerLine) * column, using integer division,
                // and y drops by the entry height per row. For example, ii 3 at 2 per line gives
                // column 1, x 139, row 1.
                newItem.transform.SetParent(transform);
                (newItem.transform as RectTransform).anchoredPosition = new Vector2(4 + ((270 / itemsPerLine) * (ii % itemsPerLine)), -(GAP_SIZE + header.rectTransform.sizeDelta.y + subheaderOffset + ((newItem.transform as RectTransform).sizeDelta.y * (ii / itemsPerLine))));
                ii++;
                // Scale is reset on the entry and on its direct children after reparenting.
                newItem.transform.localScale = Vector3.one;
                for (int j = 0; j < newItem.transform.childCount; j++)
                {
                    newItem.transform.GetChild(j).transform.localScale = Vector3.one;
                }
            }
        }
    }
}
