/*
 * Sizes a lighthouse info panel to its content: the header alone when there are no costs, or the
 * header plus a restoration cost list otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LighthouseInfoDisplay : MonoBehaviour {
  public TextMeshProUGUI header;

  public ResourceCostDisplays rc;

  public void Init(string _header, ResourceCostHint.ResourceCostRecord[] costs) {
    header.text = _header;

    // Null costs hide the cost list and shrink the panel to the header's height.
    if (costs == null) {
      rc.gameObject.SetActive(false);
      (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y);
    } else {
      // The cost list is placed half its own height plus 45 units below its anchor, and the panel
      // grows to the header height plus the list height.
      rc.Init(TranslationHandler.Translate("restoration_cost"), costs);
      (rc.transform as RectTransform).anchoredPosition = new Vector2(0.0f, -(rc.transform as RectTransform).sizeDelta.y / 2.0f - 45.0f);
      (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y + (rc.transform as RectTransform).sizeDelta.y);
    }
  }
}
