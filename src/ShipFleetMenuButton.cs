/*
 * Drives one ship's panel in the fleet menu, addressing its ship by index into the shipping
 * office's list. Init fills the name, sprite and colour; the click handlers open route plotting, a
 * storage view or a sale confirmation. The sale pays 40% of the ship's price, removes it from the
 * office and calls back so the owning menu rebuilds. Hint methods show a tooltip per button and
 * remember which one was shown, so that HideHint only hides a hint of the matching kind.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class ShipFleetMenuButton : MonoBehaviour
{
    public TextMeshProUGUI shipName;
    public Image shipImage;
    /// <summary>
    /// Index into the office's ship list, valid only until that list changes.
    /// </summary>
    public int id;

    public Button plotRouteButton;
    public Button sellButton;
    public Button seeStorageButton;
    ShippingOfficeTileStruct shippingOffice;
    ActionCallback sellCallback;
    MapWindow mapWindow;
    /// <summary>
    /// Values recorded in hintMode to tell which button's hint was shown last.
    /// </summary>
    const int CARAVAN_HINT = 0, SELL_HINT = 1, STORAGE_HINT = 2;
    public void Init(int _id, ShippingOfficeTileStruct _shippingOffice, ActionCallback _sellCallback, MapWindow w, Sprite shipSprite, Color color){
        id = _id;
        shippingOffice = _shippingOffice;
        sellCallback = _sellCallback;
        mapWindow = w;
        shipName.text = TranslationHandler.Translate(ShipData.ShipTypeToSizeString(shippingOffice.availableShipList[id].shipType));
        shipName.color = color;
        shipImage.sprite = shipSprite;
        shipImage.color = color;
        
    }
    /// <summary>
    /// Hands the ship and its index to the map window; the three bools are flags passed straight to
    /// MapWindow.Show.
    /// </summary>
    public void OnClickSetRoutes(){
        mapWindow.Show(true,false,false,id,shippingOffice.availableShipList[id]);
    }
    /// <summary>
    /// Sale price is the ship price times 0.4, rounded: 1250 gives 500. The same formula appears in
    /// the message and in the payout, so they must stay in step.
    /// </summary>
    public void OnClickSell(){
        ModalMenu.currentMenu.Show(string.Format(TranslationHandler.Translate("sell_ship_message_confirm"),TranslationHandler.Translate(ShipData.ShipTypeToSizeString(shippingOffice.availableShipList[id].shipType)),Mathf.RoundToInt(shippingOffice.availableShipList[id].shipPrice * 0.4f)),TranslationHandler.Translate("confirm_sale"),TranslationHandler.Translate("cancel_purchase"),delegate{
            Profile.getInstance().activeSession.resources.ChangeMoneyBy(Mathf.RoundToInt(shippingOffice.availableShipList[id].shipPrice * 0.4f));
            // The ship is removed before the callback runs, so the rebuilt menu reflects the
            // shorter list.
            shippingOffice.RemoveShip(id);
            if(sellCallback != null){
                sellCallback();
            }
        },null,true);
    }
    public void OnClickStorage(){
        LocalMapScene.instance.sceneControls.containerControls.ViewSingleStorage(shippingOffice.availableShipList[id].mainShipContainer,new Vector3(636,-200),TranslationHandler.Translate("ship_storage_alternative"),null);
    }
    /// <summary>
    /// Each Show…Hint records its kind first, so a later HideHint for the same kind can close it.
    /// </summary>
    public void ShowCaravanRouteHint(){
        hintMode = CARAVAN_HINT;
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,plotRouteButton.transform as RectTransform,plotRouteButton.transform.position,TranslationHandler.Translate("navigate_caravan_header"),TranslationHandler.Translate("navigate_caravan_explanation"),true,new Vector2(0.5f,0f),plotRouteButton.transform as RectTransform,new Vector2(0,0.5f),false);
    }
    public void ShowSellHint(){
        hintMode = SELL_HINT;
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,sellButton.transform as RectTransform,sellButton.transform.position,TranslationHandler.Translate("sell_ship_header"),TranslationHandler.Translate("sell_ship_explanation"),true,new Vector2(0.5f,0f),sellButton.transform as RectTransform,new Vector2(0,0.5f),false);
    }
    public void ShowStorageHint(){
        hintMode = STORAGE_HINT;
        EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab,seeStorageButton.transform as RectTransform,seeStorageButton.transform.position,TranslationHandler.Translate("ship_storage_alternative"),TranslationHandler.Translate("ship_storage_explanation"),true,new Vector2(0.5f,0f),seeStorageButton.transform as RectTransform,new Vector2(0,0.5f),false);
    }
    /// <summary>
    /// Starts at -1, matching no hint constant, so HideHint does nothing until a hint has been
    /// shown. It is not reset after hiding.
    /// </summary>
    int hintMode = -1;
    /// <summary>
    /// Ignores requests for a different hint kind than the one this button last showed.
    /// </summary>
    public void HideHint(int val){
        if(hintMode == val){
            EffectDirector.activeDirector.HideHint();
        }
    }
    public delegate void ActionCallback();
}
