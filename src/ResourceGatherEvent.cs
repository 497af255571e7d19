/*
 * Implements a map event where the player holds an interact button to gather one unit per
 * GATHER_TIME seconds until a randomly rolled charge runs out. InteractStart checks that gathering
 * can proceed and sets interacting, and Update then calls Interact each frame to advance the
 * progress bar. On each completed interval, Interact repairs the most damaged ship module for the
 * scrap key, or otherwise adds one item to the ship's main container. It then wears the required
 * addon, and removes the event when charge reaches zero. Progress in lastInteract survives a stop,
 * so resuming continues from the same point.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class ResourceGatherEvent : MapRandomEvent {
    const string MODULE_REPAIR_RESOUCE = "res_scrap";

    public int minCharge, maxCharge;
    public int charge;
    public float GATHER_TIME = 0.5F;
    public string res_key;
    public float module_wearoff_per_piece = 0.03f; // this roughly averages down to about 1/2 a % of consumption per random event. 
    public ShipData.SHIP_ADDON necessaryAddon; // defaults to none.
    int lastModuleIdx;

    private float lastInteract;
    private bool interacting;
    private EventInteractionButton activeBtn;

    public new void OnEnable() {
        // Random.Range excludes its upper bound for ints, so the + 1 makes maxCharge reachable;
        // charge is rolled again on each enable.
        charge = UnityEngine.Random.Range(minCharge, maxCharge + 1);
        base.OnEnable();
    }

    public void Init(MapWindow _window, EventInteraction _deleteRequest) {
        base.Init(_window, RandomEventType.ResourceCrate, _deleteRequest);
    }

    public override string GetInteractionName() {
        return "event_resource_crate";
    }

    public override void Interact() { // called continueously while "tryinginteract"
        if (!finished) {
            // Progress adds up frame time; with GATHER_TIME 0.5, a unit completes after about half
            // a second of holding.
            lastInteract += Time.deltaTime;
            this.activeBtn.SetProgress(lastInteract / GATHER_TIME);
            if (lastInteract >= GATHER_TIME) {
                // Charge is spent for each interval even when the repair below fails.
                charge -= 1;
                lastInteract = 0.0F;
                ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
                if (res_key == MODULE_REPAIR_RESOUCE) { //Specialized implementation for scrap, defaults to original code otherwise.
                    int rep_amount = 1;
                    if (playerShip.ModuleNeedsRepairs()) { //always honor this first. 
                        // The scrap magnet addon doubles the repair amount from 1 to 2.
                        if (playerShip.hasAddon(ShipData.SHIP_ADDON.SCRAP_MAGNET)) {
                            rep_amount *= 2; // salvage operation twice as efficient
                        }
                        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound);
                        EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource(res_key).icon);
                        // A successful repair notifies the "fuel" channel; a failed one shows a
                        // toast and stops gathering.
                        if (playerShip.RestoreMostDamagedAddon(rep_amount)) {
                            SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                        } else {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"), true);
                            interacting = false;
                        }
                    } else  { //Either this is never called by a player that already has full modules, or DEBUG behavior has changed. Either way, just stop doing stuff and quit.
                        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"), true);
                        interacting = false;
                    }
                } else {
                    MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound);
                    EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource(res_key).icon);

               
                    // Other keys add one unit, limited by the resource's max stack size.
                    Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add(res_key, 1, ResourceLoader.GetMaxStackSize(res_key));
                }

                // The required addon wears down for every completed unit, scrap included; a broken
                // module stops gathering, and the "fuel" channel is notified either way.
                if (necessaryAddon != ShipData.SHIP_ADDON.NONE) {
                    ShipData toUpdate = Profile.getInstance().activeSession.getPlayerShip();
                    var moddedModule = toUpdate.takeModuleDurability(necessaryAddon, this.module_wearoff_per_piece);
                    if(moddedModule.brokenModule != ShipData.SHIP_ADDON.NONE) { //if ship module destroyed
                        ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name)), false);
                        interacting = false;
                    }
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                }
                // At zero charge the event is marked finished, its button hidden and its removal
                // requested; finished blocks any further work in Interact.
                if (charge <= 0) {
                    finished = true;
                    this.activeBtn.gameObject.SetActive(false);
                    removalRequest(this);
                    interacting = false;
                }
            }
        }
    }

    protected override void Update() {
        // Interact runs only while the player keeps interacting and the event is enabled.
        if (interacting && eventEnabled) {
            Interact();
        }
        base.Update();
    }

    public override void InteractStop() {
        // lastInteract is not reset here, so partial progress is kept.
        interacting = false;
        base.InteractStop();
    }

    public override void InteractStart() {
        ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
        // Scrap is checked before the addon requirement, so the scrap path needs only a module
        // that needs repair.
        if (res_key == MODULE_REPAIR_RESOUCE) {
            if (playerShip.ModuleNeedsRepairs()) {
                interacting = true;
                base.InteractStart();
            } else {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_scrap_all_modules_fully_repaired"), false);
                HideInteractionButton();
            }
        } else if (necessaryAddon == ShipData.SHIP_ADDON.NONE || playerShip.hasAddon(necessaryAddon)) {
            // Other keys need the addon (if any) and room for one more unit; every refusal shows a
            // toast and hides the button.
            if (playerShip.mainShipContainer.CanAddItem(res_key, 1, ResourceLoader.GetMaxStackSize(res_key))) {
                interacting = true;
                base.InteractStart();
            } else {
                ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_gather_ship_storage_full"), false);
                HideInteractionButton();
            }
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate(string.Format(TranslationHandler.Translate("module_missing"), new object[] { TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name) })), false);
            HideInteractionButton();
        }
    }

    public override void OnEventEnabled() {
        if (!finished) {
            // The shared button is placed at the icon's position plus (width / 2, -(40 + height));
            // a 64 by 64 icon puts it 32 to the right and 104 below.
            window.eventInteractButton.gameObject.SetActive(true);
            (window.eventInteractButton.transform as RectTransform).anchoredPosition = icon.rectTransform.anchoredPosition - new Vector2(-(icon.rectTransform.sizeDelta.x - icon.rectTransform.sizeDelta.x / 2), 40 + icon.rectTransform.sizeDelta.y);
            activeBtn = window.eventInteractButton.gameObject.GetComponent<EventInteractionButton>();
            activeBtn.Init(this, true);
            // The progress bar is restored from the saved lastInteract.
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
        }
    }

    public override void OnEventDisabled() {
        // Disabling the event stops gathering and hides the shared interaction button.
        interacting = false;
        HideInteractionButton();
    }
}
