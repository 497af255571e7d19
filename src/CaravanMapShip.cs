/*
 * Marks one caravan on the map. Clicking sends its ship and color index to the MapWindow given in
 * Init, and hovering toggles the highlight object.
 */
using UnityEngine;

public class CaravanMapShip : MonoBehaviour
{
    public ShipData relevantShip;
    public GameObject highlight;
    private int idx;
    private MapWindow window;

    public void Init(ShipData _relevantShip, MapWindow _w, int colorIndex)
    {
        relevantShip = _relevantShip;
        window = _w;
        // The color index is kept only to be passed back unchanged on click.
        idx = colorIndex;
    }

    public void OnClick()
    {
        window.SetCaravanData(relevantShip, idx);
    }

    public void OnHoverIn()
    {
        highlight.gameObject.SetActive(true);
    }

    public void OnHoverOut()
    {
        highlight.gameObject.SetActive(false);
    }
}
