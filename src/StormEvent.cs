/*
 * Map event for a storm. While the event is enabled, it slows the map window. A ship with the
 * required addon can hold the interaction to pull charge out of the storm: every half second of
 * holding yields one battery and wears the addon. When the charge reaches zero, the event
 * finishes, restores the speed and asks to be removed. speedApplied pairs each slowdown with
 * exactly one restore.
 */
using UnityEngine;

public class StormEvent : MapRandomEvent
{
    public int minCharge = 30;
    public int maxCharge = 70;

    /// <summary>
    /// Batteries left in this storm; set on enable and counted down by Interact.
    /// </summary>
    public int charge;

    /// <summary>
    /// Multiplies the window speed on enable and divides it back on disable or finish.
    /// </summary>
    private float SLOW_FACTOR = 0.25f;
    private bool speedApplied = false;
    public ShipData.SHIP_ADDON necessaryAddon = ShipData.SHIP_ADDON.LIGHTNING_CATCHER;
    public float module_wearoff_per_piece = 0.001f;
    /// <summary>
    /// Static, so all storms share one 10-second sound cooldown. Starting at float.MinValue lets
    /// the first storm always play.
    /// </summary>
    public static float lastStormSound = float.MinValue;

    /// <summary>
    /// Seconds held toward the next battery. It is not reset when the player lets go, so partial
    /// progress carries over.
    /// </summary>
    float lastInteract = 0;
    private const float GATHER_TIME = 0.5f;
    bool interacting = false;
    EventInteractionButton activeBtn;

    public void OnEnable()
    {
        // Integer Range excludes the max, hence the +1; the defaults give 30 to 70 inclusive.
        charge = Random.Range(minCharge, maxCharge + 1);
        base.OnEnable();
    }

    public void Init(MapWindow _window, MapRandomEvent.EventInteraction _deleteRequest)
    {
        Init(_window, MapRandomEvent.RandomEventType.Storm, _deleteRequest);
    }

    public override string GetInteractionName()
    {
        return "event_storm";
    }

    /// <summary>
    /// Triggered via the interaction
    /// </summary>
    public override void Interact()
    {
        // Runs once per frame from Update while interacting, so deltaTime accumulates hold time.
        if (!finished)
        {
            lastInteract += Time.deltaTime;
            activeBtn.SetProgress(lastInteract / GATHER_TIME);
            if (lastInteract >= GATHER_TIME)
            {
                // Each full half second spends one charge, plays a sound, shows the flying-battery
                // effect and adds one battery to the ship.
                charge--;
                lastInteract = 0;
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpParticleCollisionSound);
                EffectDirector.activeDirector.LoadToShip(EffectDirector.activeDirector.gainedResourcePrefab, window.mainCanvas.transform as RectTransform, gameObject, window.shipImage.gameObject, ResourceLoader.activeLoader.GetResource("res_battery").icon, 1);
                Profile.getInstance().activeSession.getPlayerShip().mainShipContainer.Add("res_battery", 1, ResourceLoader.GetMaxStackSize("res_battery"));
                if (necessaryAddon != ShipData.SHIP_ADDON.NONE)
                {
                    // When this use breaks the addon, a toast names the module and interaction
                    // stops; the fuel message below is still sent.
                    if (Profile.getInstance().activeSession.getPlayerShip().takeModuleDurability(necessaryAddon, module_wearoff_per_piece).brokenModule != ShipData.SHIP_ADDON.NONE)
				    {
					    ToastPanel.activeToastPanel.Show(string.Format(TranslationHandler.Translate("module_broke"), TranslationHandler.Translate(ShipData.MODULE_PURCHASE_REQUIREMENTS[necessaryAddon].name)));
					    interacting = false;
				    }
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("module_used"));
                }
                // On the last charge, the button is hidden and the speed is restored before
                // removal is requested, so the slowdown does not outlive the event.
                if (charge <= 0)
                {
                    finished = true;
                    activeBtn.gameObject.SetActive(false);
                    if (speedApplied)
                    {
                        window.speedFactor /= SLOW_FACTOR;
                        speedApplied = false;
                    }
                    removalRequest.Invoke(this);
                    interacting = false;
                }
            }
        }
    }

    protected override void Update()
    {
        if(interacting && eventEnabled)
            Interact();
        base.Update();
    }

    public override void InteractStop()
    {
        interacting = false;
        base.InteractStop();
    }

    public override void InteractStart()
    {
        // Interaction starts only if the ship currently has the addon; without it, Update never
        // calls Interact.
        interacting = Profile.getInstance().activeSession.getPlayerShip().hasAddon(necessaryAddon, false);
        base.InteractStart();
    }

    public override void OnEventEnabled()
    {
        if (!finished)
        {
            if (!speedApplied)
            {
                // The speedApplied guard stops repeated enables from stacking slowdowns; for
                // example, two enables without it would leave the window at 0.0625 of its speed.
                window.speedFactor *= SLOW_FACTOR;
                speedApplied = true;
            }
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storm_slowed_down"));
            // Real time is used, so the cooldown keeps running while the game is paused or slowed.
            if (Time.realtimeSinceStartup - lastStormSound > 10f)
            {
                lastStormSound = Time.realtimeSinceStartup;
                MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.mapEventStorm);
            }

            if(Profile.getInstance().activeSession.getPlayerShip().hasAddon(necessaryAddon, false))
            {
                window.eventInteractButton.gameObject.SetActive(true);
                (window.eventInteractButton.transform as RectTransform).anchoredPosition = this.icon.rectTransform.anchoredPosition - new Vector2(-(this.icon.rectTransform.sizeDelta.x - this.icon.rectTransform.sizeDelta.x / 2), 40 + this.icon.rectTransform.sizeDelta.y);
                activeBtn = window.eventInteractButton.gameObject.GetComponent<EventInteractionButton>();
                activeBtn.Init(this, true);
                // Shows the progress already carried over from earlier holds.
                activeBtn.SetProgress(lastInteract / GATHER_TIME);
            }
        }
    }

    public override void OnEventDisabled()
    {
        interacting = false;
        // A finished storm has already restored the speed, so only an unfinished, slowed one
        // divides here.
        if (!finished && speedApplied)
        {
            Debug.Log("Event disabled, increasing speed");
            window.speedFactor /= SLOW_FACTOR;
            speedApplied = false;
        }
        HideInteractionButton();
    }

    public StormEvent() { }
}
