/*
 * Represents a price as an array of cost records, each either an item id with a count or a
 * currency, where the ticket id means guild tickets and any other id means gold. Static helpers
 * test affordability against a ResourceHolder and a ResourceContainer, deduct the costs, and scale
 * a cost array by a quantity. The hint shows as many costs as it has resourceImage slots and
 * colours each amount by affordability. It then shifts the icons and the description text to suit
 * the number of costs before showing the hint.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResourceCostHint : BasicHint {
    public const string RESOURCE_TICKET_ID = "guild_ticket";

    /// <summary>
    /// Vertical icon positions for three stacked costs; the layout for three or more indexes this
    /// array by image slot, so it covers at most three images.
    /// </summary>
    private static readonly float[] baseYPos = new float[] { -22, -64, -108 };

    [System.Serializable]
    public class ResourceCostRecord {
        public enum resType {
            resource,
            item
        }
        public int amount;
        public string id;
        public resType rType;

        public ResourceCostRecord(int _amount, resType _rType, string _id) {
            id = _id;
            amount = _amount;
            rType = _rType;
        }

        public void AddAmount(int _amnt) {
            amount += _amnt;
        }
    }

    public Color affordableColor, cannotAffordColor;

    float descTextBaseY;

    public Sprite coinSprite;
    public Sprite ticketSprite;
    public Image[] resourceImage;

    /// <summary>
    /// Returns false at the first unmet cost and true for an empty array; currency ids are compared
    /// only with the ticket id, so an unknown id is checked as gold.
    /// </summary>
    public static bool CanAfford(ResourceCostRecord[] costs, ResourceHolder resources, ResourceContainer items) { // resource id and then amount
        for(int i = 0; i < costs.Length; i++) {
            switch (costs[i].rType) {
                case ResourceCostRecord.resType.resource:
                    switch (costs[i].id) {
                        case RESOURCE_TICKET_ID:
                            if (resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET) < costs[i].amount) {
                                return false;
                            }
                            break;
                        default:
                            if (resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < costs[i].amount) {
                                return false;
                            }
                            break;
                    }
                    break;
                case ResourceCostRecord.resType.item:
                    if (!items.hasAmount(costs[i].id, costs[i].amount)) {
                        return false;
                    }
                    break;
            }
        }
        return true;
    }

    /// <summary>
    /// Deducts every cost without checking balances itself; CanAfford applies the same id rules to
    /// test the balances.
    /// </summary>
    public static void Purchase(ResourceCostRecord[] costs, ResourceHolder playerFunds, ResourceContainer playerResources) {
        for (int i = 0; i < costs.Length; i++) {
            switch (costs[i].rType) {
                case ResourceCostRecord.resType.item:
                    // Items are removed from the container; anything that is not an item falls
                    // through to the currency switch.
                    playerResources.RemoveItem(costs[i].id, costs[i].amount, true);
                    break;
                default:
                    switch (costs[i].id) {
                        case RESOURCE_TICKET_ID:
                            playerFunds.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, -costs[i].amount);
                            break;
                        default:
                            playerFunds.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GOLD, -costs[i].amount);
                            break;
                    }
                    break;
            }
        }
    }

    public void Init(string _header, string _text, ResourceCostRecord[] costs, ResourceHolder playerFunds, ResourceContainer playerResources) {
        // Costs beyond the number of image slots are not shown, and surplus slots are hidden.
        for (int i = 0; i < resourceImage.Length; i++) {
            if(costs.Length > i) {
                resourceImage[i].gameObject.SetActive(true);
                switch (costs[i].rType) {
                    case ResourceCostRecord.resType.item:
                        resourceImage[i].sprite = ResourceLoader.activeLoader.GetResource(costs[i].id).icon;
                        // The amount turns affordableColor when the player holds enough, using the
                        // same test CanAfford applies to this single cost.
                        if (playerResources.hasAmount(costs[i].id, costs[i].amount)) {
                            resourceImage[i].GetComponentInChildren<TextMeshProUGUI>().color = affordableColor;
                        } else {
                            resourceImage[i].GetComponentInChildren<TextMeshProUGUI>().color = cannotAffordColor;
                        }
                        break;
                    default:
                        switch (costs[i].id) {
                            case RESOURCE_TICKET_ID:
                                resourceImage[i].sprite = ticketSprite;
                                if (playerFunds.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET) >= costs[i].amount) {
                                    resourceImage[i].GetComponentInChildren<TextMeshProUGUI>().color = affordableColor;
                                } else {
                                    resourceImage[i].GetComponentInChildren<TextMeshProUGUI>().color = cannotAffordColor;
                                }
                                break;
                            default:
                                resourceImage[i].sprite = coinSprite;
                                if (playerFunds.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) >= costs[i].amount) {
                                    resourceImage[i].GetComponentInChildren<TextMeshProUGUI>().color = affordableColor;
                                } else {
                                    resourceImage[i].GetComponentInChildren<TextMeshProUGUI>().color = cannotAffordColor;
                                }
                                break;
                        }
                        break;
                }
                resourceImage[i].GetComponentInChildren<TextMeshProUGUI>().text = costs[i].amount.ToString();
            } else {
                resourceImage[i].gameObject.SetActive(false);
            }
        }
        //if there are no resource costs show
        if(costs.Length == 0) {
            // Each cost count sets its own text margins; more costs move both the bottom and the
            // top edge of the text upward.
            text.rectTransform.offsetMin = new Vector2(text.rectTransform.offsetMin.x, 120);
            text.rectTransform.offsetMax = new Vector2(text.rectTransform.offsetMax.x, -110);
        } else if(costs.Length == 1) {
            // A single cost sits at the middle position, -64.
            resourceImage[0].rectTransform.anchoredPosition = new Vector2(resourceImage[0].rectTransform.anchoredPosition.x, baseYPos[1]);
            text.rectTransform.offsetMin = new Vector2(text.rectTransform.offsetMin.x, 145);
            text.rectTransform.offsetMax = new Vector2(text.rectTransform.offsetMax.x, -95);
        } else if(costs.Length == 2) {
            // Two costs divide the span between the outer positions: (-22 + -108) / 3 is about
            // -43.3, and twice that is about -86.7.
            resourceImage[0].rectTransform.anchoredPosition = new Vector2(resourceImage[0].rectTransform.anchoredPosition.x, ((baseYPos[0] + baseYPos[2])/3));
            resourceImage[1].rectTransform.anchoredPosition = new Vector2(resourceImage[1].rectTransform.anchoredPosition.x, ((baseYPos[0] + baseYPos[2]) * (2f/3f)));
            text.rectTransform.offsetMin = new Vector2(text.rectTransform.offsetMin.x, 155);
            text.rectTransform.offsetMax = new Vector2(text.rectTransform.offsetMax.x, -85);
        } else {
            // Three or more costs use the fixed positions in baseYPos for every image slot.
            for (int i = 0; i < resourceImage.Length; i++) {
                resourceImage[i].rectTransform.anchoredPosition = new Vector2(resourceImage[i].rectTransform.anchoredPosition.x, baseYPos[i]);
            }
            text.rectTransform.offsetMin = new Vector2(text.rectTransform.offsetMin.x, 165);
            text.rectTransform.offsetMax = new Vector2(text.rectTransform.offsetMax.x, -75);
        }
        // ShowHint from the base class displays the header and text once the layout is set.
        ShowHint(_header, _text);
    }

    // this one is kinda ugly but means we don't have to write a new purchase display that takes count as an argument
    public static ResourceCostRecord[] MultiplyCosts(ResourceCostRecord[] costs, int amount) {
        // Returns new records and leaves the input array unchanged; 5 gold times 3 gives 15 gold.
        ResourceCostRecord[] newCosts = new ResourceCostRecord[costs.Length];
        for(int i = 0; i < newCosts.Length; i++) {
            newCosts[i] = new ResourceCostRecord(costs[i].amount*amount, costs[i].rType, costs[i].id);
        }
        return newCosts;
    }
}
