/*
 * Holds one ship's state (cargo container, map position, crew, fuel, stored water, addon slots and
 * an optional caravan route) and writes it to or reads it from a binary stream in one fixed field
 * order. Fuel, crew and water changes are clamped to their limits and then announced through the
 * ObserverEngine singleton as messages whose data slots are indexed by the key constants declared
 * below. Addon slots pair a type with a durability: takeModuleDurability wears a module down, and
 * RestoreMostDamagedAddon spends scrap to raise it again at a rate taken from the static
 * MODULE_PURCHASE_REQUIREMENTS table. The reading constructor must consume fields in exactly the
 * order Save writes them, and it reads the route and water fields only for save versions new
 * enough to contain them.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class ShipData{
    public const string SHIP_CHANNEL = "ship_info";
    public const string CARAVAN_CHANNEL = "caravan_info";

    public const string SHIP_DOCKED_MESSAGE = "ship_docked";

    public const string CARAVAN_AMOUNT_CHANGE = "caravan_amount";
    /// <summary>
    /// Index into the caravan amount message's data.
    /// </summary>
    public const int CARAVAN_AMOUNT_KEY = 0;
    public ResourceContainer mainShipContainer;
    public Vector2 mapPosition;
    public int crew;
    public int maxCrew, optimalCrew, maintenanceCost, addonSlotAmount;
    public int waterStored;
    public float maxFuel, currentFuel;
    /// <summary>
    /// Base drain before crew and skill modifiers; getFuelConsumptionPerSecond applies those.
    /// </summary>
    float consumptionPerSecond;
    public const string FUEL_CHANNEL = "fuel";
    public const string FUEL_MESSAGE_KEY = "fuel";
    public const string MODULE_USAGE_KEY = "module_used";
    public const string MODULE_PURCHASE_KEY = "module_purchased";
    public const string WATER_CHANGED_KEY = "water_added";

    /// <summary>
    /// CREW_ADDITION_KEY and CREW_TOTAL_VALUE_KEY index the data of messages built by
    /// SendCrewMessage.
    /// </summary>
    public const int CREW_ADDITION_KEY = 0;
    public const int CREW_TOTAL_VALUE_KEY = 1;

    /// <summary>
    /// FUEL_PERCENTAGE_KEY through FUEL_INSTANT_INDICATOR_REFILL (slots 0 to 3) index the data
    /// filled by SendFuelMessage.
    /// </summary>
    public const int FUEL_PERCENTAGE_KEY = 0;
    public const int FUEL_CHANGE_VALUE_KEY = 1;
    public const int FUEL_NEW_TOTAL_VALUE_KEY = 2;

    public const int FUEL_INSTANT_INDICATOR_REFILL = 3;

    public const string CREW_CHANNEL = "crew";
    public const string CREW_MESSAGE_KEY = "crew";
    public bool docked;
    public SHIP_TYPE shipType;
    public int shipPrice;
    public float shipSpeed;
    public ShipRoute activeCaravanRoute;
    /// <summary>
    /// A slot whose durability is below this counts as broken: hasAddon ignores it unless told
    /// otherwise, and takeModuleDurability snaps it to 0.
    /// </summary>
    const float DURABILITY_MINIMUM = 0.01f;
    public ShipAddonSlot[] addonSlots;
    /// <summary>
    /// Item id that TryTakeFuelFromStorage and HasFuelInStorage look for in the ship's container.
    /// </summary>
    public const string SHIP_BATTERY = "res_battery";
    /// <summary>
    /// Per-addon purchase cost, name key, scrap repair cost and unique flag. A repair cost of 0
    /// means RestoreMostDamagedAddon never picks that addon. Every installed addon it scans needs
    /// an entry here, because it looks entries up through the indexer.
    /// </summary>
    public static readonly Dictionary<SHIP_ADDON, ModulePurchaseRequirements> MODULE_PURCHASE_REQUIREMENTS = new Dictionary<SHIP_ADDON, ModulePurchaseRequirements>(){
        {SHIP_ADDON.NONE,new ModulePurchaseRequirements(SHIP_ADDON.NONE, new ResourceCostHint.ResourceCostRecord[]{},"addon_none",0) },
        {SHIP_ADDON.AXES,new ModulePurchaseRequirements(SHIP_ADDON.AXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(120,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_axes",10) },
        {SHIP_ADDON.BASKETS,new ModulePurchaseRequirements(SHIP_ADDON.BASKETS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(60,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_baskets",5) },
        {SHIP_ADDON.IRON_PICKAXES,new ModulePurchaseRequirements(SHIP_ADDON.IRON_PICKAXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(225,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_iron_pickaxes",15) },
        {SHIP_ADDON.STEEL_PICKAXES,new ModulePurchaseRequirements(SHIP_ADDON.STEEL_PICKAXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(750,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_steel_pickaxes",25) },
        
        {SHIP_ADDON.SAILS,new ModulePurchaseRequirements(SHIP_ADDON.SAILS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(500,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_sails",0,true) },
        {SHIP_ADDON.SHOVELS,new ModulePurchaseRequirements(SHIP_ADDON.SHOVELS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(75,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_shovels",8) },
        {SHIP_ADDON.STURDY_PICKAXES,new ModulePurchaseRequirements(SHIP_ADDON.STURDY_PICKAXES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_sturdy_pickaxes",35) },
        {SHIP_ADDON.STURDY_SHOVELS,new ModulePurchaseRequirements(SHIP_ADDON.STURDY_SHOVELS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_sturdy_shovels",15) },
        {SHIP_ADDON.SPYGLASS,new ModulePurchaseRequirements(SHIP_ADDON.SPYGLASS, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(1,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_spyglass",0,true) },
        {SHIP_ADDON.AUTOCHARGER,new ModulePurchaseRequirements(SHIP_ADDON.AUTOCHARGER, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(6,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_autocharger",0) },
        {SHIP_ADDON.SAILS_2,new ModulePurchaseRequirements(SHIP_ADDON.SAILS_2, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(10,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_supersails",0,true) },
        {SHIP_ADDON.CRANE,new ModulePurchaseRequirements(SHIP_ADDON.CRANE, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(250,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_crane",30,true) },
        {SHIP_ADDON.LIGHTNING_CATCHER,new ModulePurchaseRequirements(SHIP_ADDON.LIGHTNING_CATCHER, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(8,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_lightning_catcher",25,true) },
        {SHIP_ADDON.SCRAP_PROCESSOR,new ModulePurchaseRequirements(SHIP_ADDON.SCRAP_PROCESSOR, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(3,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_scrap_processor",40,true) },
        {SHIP_ADDON.SCRAP_MAGNET,new ModulePurchaseRequirements(SHIP_ADDON.SCRAP_MAGNET, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(12,ResourceCostHint.ResourceCostRecord.resType.resource,"guild_ticket")},"addon_scrap_magnet",0,true) },
        {SHIP_ADDON.SCYTHES,new ModulePurchaseRequirements(SHIP_ADDON.SCYTHES, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(100,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_scythes",16,true) },
        {SHIP_ADDON.WATER_BARREL,new ModulePurchaseRequirements(SHIP_ADDON.WATER_BARREL, new ResourceCostHint.ResourceCostRecord[]{new ResourceCostHint.ResourceCostRecord(2000,ResourceCostHint.ResourceCostRecord.resType.resource,"gold")},"addon_water_barrel",0,true) }
        
    };
    /// <summary>
    /// Water capacity per unit of container storage; getMaxWaterStored multiplies by it, so a
    /// capacity of 50 allows 400 water.
    /// </summary>
    public const short WATER_COEFF = 8;
    /// <summary>
    /// Reads fields in the same order Save writes them; any change to one must be mirrored in the
    /// other.
    /// </summary>
    public ShipData(BinaryReader reader, int saveVer){
        mainShipContainer = new ResourceContainer(reader,saveVer);
        float _x = reader.ReadSingle(), _y = reader.ReadSingle();
        mapPosition = new Vector2(_x,_y);
        crew = reader.ReadInt32();
        maxCrew = reader.ReadInt32();
        optimalCrew = reader.ReadInt32();
        maxFuel = reader.ReadSingle();
        currentFuel = reader.ReadSingle();
        consumptionPerSecond = reader.ReadSingle();
        maintenanceCost = reader.ReadInt32();
        addonSlotAmount = reader.ReadInt32();
        docked = reader.ReadBoolean();
        shipType = (SHIP_TYPE) reader.ReadInt16();
        shipPrice = reader.ReadInt32();
        shipSpeed = reader.ReadSingle();
        // Each slot is stored as a short type followed by a float durability, repeated
        // addonSlotAmount times.
        addonSlots = new ShipAddonSlot[addonSlotAmount];
        for(int i = 0; i < addonSlotAmount; ++i){
            SHIP_ADDON addonType = (SHIP_ADDON) reader.ReadInt16();
            float durability = reader.ReadSingle();
            addonSlots[i] = new ShipAddonSlot(addonType, durability);
        }
        // Saves older than these version thresholds lack the route flag and water count, so the
        // stream is not read for them and defaults are used instead.
        if(saveVer >= Profile.Version.CARAVANS){
            if(reader.ReadBoolean()){
                activeCaravanRoute = new ShipRoute(reader, saveVer);
            }
            else{
                activeCaravanRoute = null;
            }
        }
        else{
            activeCaravanRoute = null;
        }
        if(saveVer >= Profile.Version.FULL_RELEASE){
            waterStored = reader.ReadInt32();
        }
        else{
            waterStored = 0;
        }
    }
    /// <summary>
    /// Builds a fresh ship with an empty container of the given capacity; waterStored, docked and
    /// mapPosition keep their defaults, and every slot starts as NONE with durability 0.
    /// </summary>
    public ShipData(SHIP_TYPE _shipType, int storageCapacity, int _crew, int _optimalcrew, int _maxcrew, int _weeklyMaintenanceCost, float _currentFuel, float _maxFuel, float _consumptionPerSecond, int _addonSlots, int _shipPrice, float _shipSpeed){
        activeCaravanRoute = null;
        mainShipContainer = new ResourceContainer(storageCapacity);
        crew = _crew;
        maxCrew = _maxcrew;
        optimalCrew = _optimalcrew;
        maxFuel = _maxFuel;
        currentFuel = _currentFuel;
        maintenanceCost = _weeklyMaintenanceCost;
        consumptionPerSecond = _consumptionPerSecond;
        addonSlotAmount = _addonSlots;
        addonSlots = new ShipAddonSlot[addonSlotAmount];
        for(int i = 0; i < addonSlotAmount; ++i){
            addonSlots[i] = new ShipAddonSlot(SHIP_ADDON.NONE,0);
        }
        shipType = _shipType;
        shipPrice = _shipPrice;
        shipSpeed = _shipSpeed;
    }
    /// <summary>
    /// Wears down only the first slot that holds the requested addon and is not yet broken. For
    /// example, a durability of 0.05 minus 0.1 gives -0.05, below the minimum, so the slot becomes
    /// 0 and is reported in brokenModule. modulefound tells the caller whether any usable slot
    /// existed.
    /// </summary>
    public ModuleUseResponse takeModuleDurability(SHIP_ADDON necessaryModule, float durabilityTaken){
        ModuleUseResponse res = new ModuleUseResponse();
        res.brokenModule = SHIP_ADDON.NONE;
        res.modulefound = false;
        for(int i = 0; i < addonSlots.Length && !res.modulefound; ++i){
            if(addonSlots[i].addon == necessaryModule && addonSlots[i].durability >= DURABILITY_MINIMUM){
                // ShipAddonSlot is a struct, but indexing the array element changes the stored
                // slot in place.
                addonSlots[i].durability -= durabilityTaken;
                if(addonSlots[i].durability < DURABILITY_MINIMUM){
                    res.brokenModule = addonSlots[i].addon;
                    addonSlots[i].durability = 0f;
                }
                res.modulefound = true;
            }
        }
        return res;
    }
    /// <summary>
    /// With zeroCounts set, a broken slot (durability below the minimum) still counts as having the
    /// addon.
    /// </summary>
    public bool hasAddon(SHIP_ADDON addon, bool zeroCounts = false){
        for(int i = 0; i < addonSlots.Length; ++i){
            if(addonSlots[i].addon == addon && (zeroCounts || addonSlots[i].durability >= DURABILITY_MINIMUM)){
                return true;
            }
        }
        return false;
    }

    public void Save(BinaryWriter writer){
        mainShipContainer.Save(writer);
        writer.Write(mapPosition.x);
        writer.Write(mapPosition.y);
        writer.Write(crew);
        writer.Write(maxCrew);
        writer.Write(optimalCrew);
        writer.Write(maxFuel);
        writer.Write(currentFuel);
        writer.Write(consumptionPerSecond);
        writer.Write(maintenanceCost);
        writer.Write(addonSlotAmount);
        writer.Write(docked);
        writer.Write((short) shipType);
        writer.Write(shipPrice);
        writer.Write(shipSpeed);
        for(int i = 0; i < addonSlotAmount; i++){
            writer.Write((short)addonSlots[i].addon);
            writer.Write(addonSlots[i].durability);
        }
        // A bool flag comes before the route so the reader knows whether a ShipRoute follows.
        if(activeCaravanRoute != null){
            writer.Write(true);
            activeCaravanRoute.Save(writer);
        }
        else{
            writer.Write(false);
        }
        // Written unconditionally, so every save made here is in the newest layout the reader
        // understands.
        writer.Write(waterStored);
    }
    /// <summary>
    /// Clamps the added amount so fuel stops at maxFuel, and the message reports the amount
    /// actually added: at 80 of 100, adding 30 adds 20.
    /// </summary>
    public void AddFuel(float _fuel, bool instantRefill = false){
        if((_fuel + currentFuel) > maxFuel){
            _fuel = maxFuel - currentFuel;
        }
        currentFuel += _fuel;
        SendFuelMessage(_fuel,instantRefill);
    }
    /// <summary>
    /// Returns false when the request exceeds the tank; the tank is then emptied and the message
    /// reports only what was really removed.
    /// </summary>
    public bool RemoveFuel(float _fuel){
        bool enoughFuel = true;
        if(_fuel > currentFuel){
            enoughFuel = false;
            _fuel = currentFuel;
            currentFuel = 0;
        }
        else{
            currentFuel -= _fuel;
        }
        // Throttles messages to one per half second, except for removals larger than a tenth of
        // the tank (above 10 when maxFuel is 100), which are sent at once. Because lastMessageSent
        // starts at -1, the first call always sends.
        if(Time.realtimeSinceStartup - lastMessageSent > 0.5f || _fuel > maxFuel/10){
            lastMessageSent = Time.realtimeSinceStartup;
            SendFuelMessage(-_fuel);
        }
        return enoughFuel;
    }
    float lastMessageSent = -1;
    /// <summary>
    /// Sends fuel as a fraction of the tank, the change and the new total, plus whether the
    /// indicator should jump instead of animating.
    /// </summary>
    public void SendFuelMessage(float changeValue, bool instant = false){
        ObserverEngine.ObserverMessage fuelMessage = new ObserverEngine.ObserverMessage(FUEL_MESSAGE_KEY);
        fuelMessage.data[FUEL_PERCENTAGE_KEY] = currentFuel/maxFuel;
        fuelMessage.data[FUEL_CHANGE_VALUE_KEY] = changeValue;
        fuelMessage.data[FUEL_NEW_TOTAL_VALUE_KEY] = currentFuel;
        fuelMessage.data[FUEL_INSTANT_INDICATOR_REFILL] = instant;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(FUEL_CHANNEL, fuelMessage);
    }
    /// <summary>
    /// Rounds up so a partial gap still asks for a whole unit: 100 minus 97.2 gives 3.
    /// </summary>
    public int getFuelNeeded(){
        return Mathf.CeilToInt(maxFuel - currentFuel);
    }
    public void TotalRefill(){
        AddFuel(maxFuel - currentFuel);
    }
    public bool HasFuelInStorage(){
        return mainShipContainer.hasItem(SHIP_BATTERY);
    }
    /// <summary>
    /// Draws at most a fifth of the tank from stored batteries per call, but no less than 2:
    /// maxFuel 100 gives 20, maxFuel 8 gives 2 (8/5 = 1.6 raised to 2). The count RemoveItem
    /// returns becomes fuel one to one, still clamped by AddFuel.
    /// </summary>
    public int TryTakeFuelFromStorage(){
    int maxFuelAddition = (int) Mathf.Max(2, maxFuel/5);
        int fuelToAdd = mainShipContainer.RemoveItem(SHIP_BATTERY,maxFuelAddition);
        if(fuelToAdd > 0){
            AddFuel(fuelToAdd,true);
        }
        return fuelToAdd;
    }
    /// <summary>
    /// True when at least one whole unit is missing or the tank is under 95%: 9.2 of 10 is true
    /// (under 9.5), and 99.5 of 100 is false.
    /// </summary>
    public bool needsFuel(){
        return maxFuel - currentFuel >= 1 || currentFuel < maxFuel * 0.95f;
    }
    /// <summary>
    /// Base rate, reduced by the captain's fuel efficiency skill fraction and scaled by the crew
    /// performance ratio, so an undermanned ship burns less.
    /// </summary>
    public float getFuelConsumptionPerSecond(Profile p){
        return consumptionPerSecond * (1 - p.activeSession.captain.gameSkills.availableSkills[GameSkills.FUEL_EFFICIENCY_ID].getPercentageBasedOnLevelEffects()) * getPerformanceRatio();
    }
    public float getBaseConsumptionPerSecond(){
        return consumptionPerSecond;
    }
    public bool hasFuel(){
        return currentFuel > 0.0001f;
    }
    /// <summary>
    /// Starts at 0.25 with no crew and rises linearly to 1 at optimal crew, capped there: 2 of 4
    /// crew gives 0.25 + 0.5 × 0.75 = 0.625.
    /// </summary>
    public float getPerformanceRatio(){
        return Mathf.Min(1,0.25f + (((float)crew/optimalCrew) * 0.75f));
    }
    public void SendCrewMessage(int changeValue){
        ObserverEngine.ObserverMessage crewMessage = new ObserverEngine.ObserverMessage(CREW_MESSAGE_KEY);
        crewMessage.data[CREW_ADDITION_KEY] = changeValue;
        crewMessage.data[CREW_TOTAL_VALUE_KEY] = crew;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(CREW_CHANNEL,crewMessage);
    }
    /// <summary>
    /// Caps the crew at maxCrew; the message carries the requested amount, not the clamped
    /// difference.
    /// </summary>
    public void AddCrew(int _newCrew){
        if((_newCrew + crew) > maxCrew){
            crew = maxCrew;
        }
        else{
            crew += _newCrew;
        }
        SendCrewMessage(_newCrew);
    }
    /// <summary>
    /// Never lets the crew drop below 1.
    /// </summary>
    public void RemoveCrew(int amount){
        if(crew - amount< 1){
            crew = 1;
        } else{
            crew -= amount;
        }
        SendCrewMessage(amount);
    }
    /// <summary>
    /// Maps a ship type to a translation key; types not listed get an empty string.
    /// </summary>
    public static string ShipTypeToSizeString(SHIP_TYPE shipType){
        switch(shipType){
            case SHIP_TYPE.VERY_SMOL:
                return "very_small_ship_size_name";
            case SHIP_TYPE.SMOL:
                return "small_ship_size_name";
            case SHIP_TYPE.MEDIUM:
                return "medium_ship_size_name";
            case SHIP_TYPE.LARGE:
                return "large_ship_size_name";
            case SHIP_TYPE.YUGE:
                return "huge_ship_size_name";
            case SHIP_TYPE.STARTER:
                return "starter_ship_size_name";
            case SHIP_TYPE.TINY:
                return "tiny_ship_size_name";
            case SHIP_TYPE.YELLOWZONE:
                return "yellowzone_ship_name";
            case SHIP_TYPE.REDZONE:
                return "redzone_ship_name";
            case SHIP_TYPE.LIGHTBLUEZONE:
                return "bluezone_ship_name";
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Clamps to the capacity derived from storage, then notifies listeners on the fuel channel
    /// with the water key and no data.
    /// </summary>
    public void AddWater(int amount){
        waterStored += amount;
        if(waterStored > getMaxWaterStored()){
            waterStored = getMaxWaterStored();
        }
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(FUEL_CHANNEL,new ObserverEngine.ObserverMessage(WATER_CHANGED_KEY));
    }
    /// <summary>
    /// Relies on the enum's numeric order: VERY_SMOL (0) and SMOL (1) pass the comparison, and
    /// STARTER and TINY are added explicitly.
    /// </summary>
    public bool isBeginnerShip(){
        return ((short) shipType) <= ((short)SHIP_TYPE.SMOL) || shipType == SHIP_TYPE.STARTER || shipType == SHIP_TYPE.TINY;
    }
    /// <summary>
    /// Any installed slot below 0.9999 counts as needing repair; NONE (0) slots are skipped.
    /// </summary>
    public bool ModuleNeedsRepairs(){
        for(int i = 0; i < addonSlots.Length; ++i){
            if((short)addonSlots[i].addon != 0 && addonSlots[i].durability < 0.9999f){
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Picks the installed slot with the lowest durability among addons whose repair cost is
    /// positive (on a tie, the first one found). It then raises that slot by scrap divided by that
    /// cost, and returns false when no slot qualifies.
    /// </summary>
    public bool RestoreMostDamagedAddon(int scrap){
        int damagedModuleIndex = -1;
        for(int i = 0; i < addonSlots.Length; ++i){
            if((short)addonSlots[i].addon != 0 && addonSlots[i].durability < 1){
                if(damagedModuleIndex == -1 || addonSlots[damagedModuleIndex].durability > addonSlots[i].durability){
                    if(MODULE_PURCHASE_REQUIREMENTS[addonSlots[i].addon].scrapRepairCost > 0){
                        damagedModuleIndex = i;
                    }
                }
            }
        }
        if(damagedModuleIndex == -1){
            return false;
        }
        addonSlots[damagedModuleIndex].durability += ((float)(scrap))/MODULE_PURCHASE_REQUIREMENTS[addonSlots[damagedModuleIndex].addon].scrapRepairCost;
        // The scrap processor works as a charge meter instead: at cost 40 each scrap adds 0.025,
        // and at 0.99 or more it resets to 0 and yields one iron into the container.
        if(addonSlots[damagedModuleIndex].addon == SHIP_ADDON.SCRAP_PROCESSOR && addonSlots[damagedModuleIndex].durability >= 0.99f){
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.chargeUpSound,
            1,1,0.5f,true,false,false);
            addonSlots[damagedModuleIndex].durability = 0.0f;
            mainShipContainer.Add("res_iron",1,ResourceLoader.GetMaxStackSize("res_iron"));
        }
        return true;
    }
    /// <summary>
    /// Overwrites whatever the slot held; the index must be within addonSlots.
    /// </summary>
    public void InstallAddon(int addonSlot, SHIP_ADDON addonType){
        addonSlots[addonSlot] = new ShipAddonSlot(addonType, addonType == SHIP_ADDON.SCRAP_PROCESSOR ? 0 : 1); //scrap processor needs to charge up
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(FUEL_CHANNEL,new ObserverEngine.ObserverMessage(MODULE_PURCHASE_KEY));
    }
    /// <summary>
    /// A route counts only when it exists, has points and is not finished.
    /// </summary>
    public bool HasRoute(){
        return activeCaravanRoute != null && activeCaravanRoute.routePoints.Count > 0 && !activeCaravanRoute.IsDone();
    }
    public int getMaxWaterStored(){
        return mainShipContainer.storageCapacity * WATER_COEFF;
    }
    public int getWaterNeeded(){
        return getMaxWaterStored() - waterStored;
    }
    /// <summary>
    /// Value type, so a slot read into a local is a copy; changes must go through the array
    /// element.
    /// </summary>
    public struct ShipAddonSlot{
        public SHIP_ADDON addon;
        public float durability;
        public ShipAddonSlot(SHIP_ADDON _type, float _durability){
            addon = _type;
            durability = _durability;
        }
    }
    /// <summary>
    /// unique and scrapRepairCost are mutable while the other fields are readonly.
    /// </summary>
    public class ModulePurchaseRequirements{
        public readonly SHIP_ADDON addon;
        public readonly ResourceCostHint.ResourceCostRecord[] costs;
        public readonly string name;
        public bool unique;
        public int scrapRepairCost;
        public ModulePurchaseRequirements(SHIP_ADDON _addon, ResourceCostHint.ResourceCostRecord[] _costs, string _name, int _scrapRepairCost, bool _unique = false){
            addon = _addon;
            costs = _costs;
            name = _name;
            unique = _unique;
            scrapRepairCost = _scrapRepairCost;
        }
        /// <summary>
        /// Derives the description translation key from the name key, for example addon_axes_desc.
        /// </summary>
        public string GetDesc(){
            return name + "_desc";
        }
    }
    /// <summary>
    /// modulefound reports whether a usable slot matched; brokenModule is NONE unless that slot
    /// broke during this use.
    /// </summary>
    public struct ModuleUseResponse{
        public bool modulefound;
        public SHIP_ADDON brokenModule;
    }
    public enum SHIP_ADDON : short
    {
        NONE = 0,
        STORAGE = 1,
        BASKETS = 2,
        AXES = 3,
        IRON_PICKAXES = 4,
        STEEL_PICKAXES = 5,
        FISHING_NETS = 6,
        BUNKS = 7,
        BATTERY = 8,
        SAILS = 9,
        SHOVELS = 10,
        STURDY_SHOVELS = 11,
        STURDY_PICKAXES = 12,
        SPYGLASS = 13,
        AUTOCHARGER = 14,
        SAILS_2 = 15,
        CRANE = 16,
        LIGHTNING_CATCHER = 17,
        SCRAP_PROCESSOR = 18,
        SCRAP_MAGNET = 19,
        SCYTHES = 20,
        WATER_BARREL = 21,
    }
    public enum SHIP_TYPE : short
    {
        VERY_SMOL = 0,
        SMOL = 1,
        MEDIUM = 2,
        LARGE = 3,
        YUGE = 4,
        STARTER = 5,
        TINY = 6,
        YELLOWZONE = 7,
        REDZONE = 8,
        LIGHTBLUEZONE = 9
    }
}
