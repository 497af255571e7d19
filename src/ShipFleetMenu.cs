/*
 * Lists a shipping office's ships as pooled button panels arranged in two columns, and registers
 * each panel's three buttons with a gamepad menu. Show stores the office and opens the window,
 * while Refresh rebuilds everything from the office's current ship list. Refresh is also handed to
 * each panel as its sell callback, so a sale rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
public class ShipFleetMenu : MonoBehaviour
{
    public Transform menuContainer;
    public GamepadMultiRowMenu menu;
    public TextMeshProUGUI caravanWindowHeader;
    ShippingOfficeTileStruct shippingOffice;
    public GameObject shiphandlingButtonPrefab;
    public GameObject closeButton;
    public List<GameObject> addedObjects = new List<GameObject>();
    public MapWindow map;
    public void Show(ShippingOfficeTileStruct _shippingOffice){
        shippingOffice = _shippingOffice;
        MenuManager.OpenWithOverlay(gameObject,menuContainer.gameObject,menu,new Vector2(0,-1500));
        Refresh();
    }
    /// <summary>
    /// Clears gamepad entries and returns previously pooled panels before rebuilding, so repeated
    /// calls do not stack duplicates.
    /// </summary>
    public void Refresh(){
        menu.ClearButtons();
        foreach (GameObject i in addedObjects){
            ColdwildPoolManager.Return(i);
        }
        addedObjects.Clear();
        caravanWindowHeader.text = string.Format(TranslationHandler.Translate("caravan_header"),shippingOffice.availableShipList.Count,shippingOffice.GetMaxShips());
        for(int i = 0; i < shippingOffice.availableShipList.Count; ++i){
            GameObject shipMenuButton = ColdwildPoolManager.CreateAndRescale(shiphandlingButtonPrefab,Vector3.zero,Quaternion.identity);
            shipMenuButton.transform.SetParent(menuContainer);
            shipMenuButton.transform.localScale = Vector3.one;
            ShipFleetMenuButton shipMenuScript = shipMenuButton.GetComponent<ShipFleetMenuButton>();
            // Sprite and colour are picked by ship index, so the caravan sprite and colour arrays
            // need at least as many entries as there are ships.
            shipMenuScript.Init(i,shippingOffice,Refresh,map,UILookup.instance.caravanSprites[i],UILookup.instance.caravanColors[i]);
            (shipMenuButton.transform as RectTransform).anchoredPosition = new Vector2(i % 2 == 0 ? -180 : 180,-170-((i/2) * 85));
            // Panels alternate left and right (x of -180 or 180) and move 85 down per pair: index
            // 3 sits at (180, -255). Both ships of a pair share gamepad row i/2, giving that row
            // six buttons.
            menu.Add(shipMenuScript.plotRouteButton,i/2);
            menu.Add(shipMenuScript.sellButton,i/2);
            menu.Add(shipMenuScript.seeStorageButton,i/2);
            addedObjects.Add(shipMenuButton);
        }
        // Placed at index rows.Length, past the rows used by the ship panels.
        menu.Add(closeButton.GetComponent<Button>(),menu.rows.Length);
    }
    public void Close(){
        MenuManager.CloseWithOverlay(gameObject,menuContainer.gameObject,menu,new Vector2(0,-1500));
    }
}
