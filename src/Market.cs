/*
 * Runs one market session in two phases, and Update drives both. StartTradePrep stores the ship,
 * callbacks, renderer and crew path, and works out the day's visitor count. While PREPARING, crew
 * are spawned one at a time, each carrying the next stack out of resourceContainer. Once that
 * container is empty and every crew member has come back through ReturnCrew, the status switches
 * to TRADING and the prep callback fires. In TRADING, customers walk random paths and
 * CustomerVisiting, hooked to the trade waypoint, rolls each purchase against
 * confirmedTradeContainer. ReturnCustomer and CheckDoneTrade end the session. Both phases share
 * crewInUse and timeSinceLastCrewSent.
 */
using System.Collections.Generic;
using UnityEngine;

public class Market : MonoBehaviour {
    /// <summary>
    /// Stacks still waiting to be carried out by crew during preparation.
    /// </summary>
    public ResourceContainer resourceContainer;
    /// <summary>
    /// Stock that customers actually buy from; crateStorage watches this same container.
    /// </summary>
    public ResourceContainer confirmedTradeContainer;
    public int peopleAmount;
    public Waypoint tradeWaypoint;
    private CrateStorage crateStorage;
    /// <summary>
    /// One price setting per slot, sized 8 to match both containers; each setting is tied to an
    /// item through its key, not its slot.
    /// </summary>
    private PriceSetter.PriceSetting[] settings;

    public enum Status {
        ASSIGNING_ITEMS, PREPARING, TRADING, DONE
    }
    private Status status;

    /// <summary>
    /// Counts crew during preparation and customers during trading; neither phase can finish until
    /// it drops back to zero.
    /// </summary>
    private int crewInUse;
    private const float INTERVAL_BETWEEN_CREW_ASSIGNMENTS = 0.2f;
    private const float INTERVAL_BETWEEN_TRADER_ASSIGNMENTS = 1.5f;
    /// <summary>
    /// A single timer reused by both phases for spacing out spawns.
    /// </summary>
    private float timeSinceLastCrewSent;

    public delegate void OnTradePrepDone();
    public delegate void OnTradeFinished(Market market);

    private OnTradePrepDone tradePrepDoneCallback;
    private OnTradeFinished tradeFinishedCallback;

    private CrewRenderer crewRenderer;
    private List<Waypoint> tradePrepPath;
    private WaypointPathHolder pathHolder;

    ShipData unloadedShip;

    private void Awake() {
        // Containers and settings are all sized 8, so slot indices passed to SetPrice and GetPrice
        // must be 0 to 7.
        resourceContainer = new ResourceContainer(8);
        confirmedTradeContainer = new ResourceContainer(8);
        settings = new PriceSetter.PriceSetting[8];
        for(int i=0;i<settings.Length;i++) {
            settings[i].basePrice = 0;
        }

        crateStorage = GetComponent<CrateStorage>();
        // Requires a CrateStorage on the same GameObject, and points it at the sale stock so
        // crates can be reused when customers buy.
        crateStorage.relevantContainer = confirmedTradeContainer;
    }
    void Start() {
    }

    // Update is called once per frame
    void Update() {

        // ASSIGNING_ITEMS and DONE do nothing per frame.
        if(status == Status.PREPARING) {
            arrangePreparations();
        }
        else { 
            if (status == Status.TRADING) {
                arrangePurchasers();
            }
        }

    }
    public void OpenTradeContainer() {

    }

    /// <summary>
    /// Copies the setting, then overwrites its key with the key of the item currently in that slot,
    /// so later lookups find the price by item key; an empty slot gets an empty key.
    /// </summary>
    public void SetPrice(int itemIndex, PriceSetter.PriceSetting ps) {
        settings[itemIndex] = ps;
        ResourceContainer.StoredItem storedItem = resourceContainer.GetItemAt(itemIndex);
        if(storedItem != null) {
            settings[itemIndex].key = storedItem.key;
        }
        else {
            settings[itemIndex].key = string.Empty;
        }
        
    }

    public void StartTradePrep(MarketTileStruct tile,ShipData ship,OnTradePrepDone _tradePrepCallback, OnTradeFinished _tradeFinishedCallback, CrewRenderer _crewRenderer, List<Waypoint> _crewPath) {
        peopleAmount = tile.GetPeopleAmountAt(Profile.getInstance().activeSession.timer.day);
        tradeFinishedCallback = _tradeFinishedCallback;
        status = Status.PREPARING;
        tradePrepDoneCallback = _tradePrepCallback;
        unloadedShip = ship;
        pathHolder = GetComponent<WaypointPathHolder>();
        tradePrepPath = _crewPath;
        crewRenderer = _crewRenderer;
    }

    /// <summary>
    /// Looks the price up by the slot's item key through GetSettingOf, so a key with no setting
    /// falls back to settings[0]; an empty slot returns 0.
    /// </summary>
    public int GetPrice(int slotNum) {
        ResourceContainer.StoredItem it = resourceContainer.GetItemAt(slotNum);
        if (it != null) {
            string itemKey = it.key;
            return GetSettingOf(itemKey).salePrice;
        }
        return 0;
    }

    private void arrangePreparations() {
        // Preparation ends only when nothing is left to carry and no crew member is still walking.
        if (resourceContainer.IsEmpty()) {
            if (crewInUse == 0) {
                status = Status.TRADING;
                // The timer is preset to the trader interval, but the check is strictly greater,
                // so the first customer spawns one frame later rather than after 1.5 s.
                timeSinceLastCrewSent = INTERVAL_BETWEEN_TRADER_ASSIGNMENTS;
                // From now on, anything reaching the trade waypoint is offered a purchase.
                tradeWaypoint.reachWaypointCallback = CustomerVisiting;
                if (tradePrepDoneCallback != null) {
                    tradePrepDoneCallback();
                }
            }
        }
        else {
            // At most one crew member leaves per 0.2 s, capped by the ship's crew. With crew 3 and
            // 5 stacks, three leave, and the rest wait until ReturnCrew frees a slot.
            if(timeSinceLastCrewSent > INTERVAL_BETWEEN_CREW_ASSIGNMENTS && crewInUse < unloadedShip.crew) {
                timeSinceLastCrewSent = 0.0f;
                crewInUse += 1;
                ResourceContainer.StoredItem item=resourceContainer.RemoveNextItemFromStack(true);
                // Each crew member starts at the first waypoint of the prep path and calls
                // ReturnCrew when done.
                crewRenderer.CreateHuman(tradePrepPath, tradePrepPath[0].transform.position, item, ReturnCrew);
            }
            else {
                timeSinceLastCrewSent += Time.deltaTime;
            }
        }
    }

    private void arrangePurchasers() {
        if(peopleAmount > 0) {
            // If the stock sells out, the remaining visitors are dropped and completion is checked
            // at once.
            if(confirmedTradeContainer.ItemAmount() == 0) {
                peopleAmount = 0;
                CheckDoneTrade();
                return;
            }
            // One customer every 1.5 s; peopleAmount is decremented as each is spawned, so it
            // counts visitors not yet sent.
            if(timeSinceLastCrewSent > INTERVAL_BETWEEN_TRADER_ASSIGNMENTS) {
                peopleAmount -= 1;
                List<Waypoint> path = getRandomTradePath();
                crewRenderer.CreateCustomer(path, path[0].transform.position, ReturnCustomer);
                crewInUse += 1;
                timeSinceLastCrewSent = 0;
            }
            else {
                timeSinceLastCrewSent += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Frees a crew slot; it must be called once per spawned crew member or preparation never ends.
    /// </summary>
    public void ReturnCrew(GameObject crewMan) {
        crewInUse -= 1;
        ColdwildPoolManager.Return(crewMan);
    }
    public void ReturnCustomer(GameObject customer) {
        Human human = customer.GetComponent<Human>();
        // A crate carried by the customer is reparented to the market before both go back to the
        // pool.
        Human.CarriedItem ht=human.TakeItem();
        if (ht != null) {
            ht.crateObject.transform.SetParent(transform);
            ColdwildPoolManager.Return(ht.crateObject);
        }
        ColdwildPoolManager.Return(customer);
        crewInUse -= 1;

        CheckDoneTrade();
    }

    public void CheckDoneTrade() {
        // Ends the session when no visitors remain to be sent and nobody is still out; it is
        // reached both from ReturnCustomer and from the sold-out branch.
        if (peopleAmount <= 0 && crewInUse <= 0) {
            status = Status.DONE;
            tradeFinishedCallback(this);
        }

    }

    /// <summary>
    /// Random.Range with ints excludes the maximum, so each half is "npc1" or "npc2", chosen
    /// independently: one path walked forward, then one walked reversed.
    /// </summary>
    public List<Waypoint> getRandomTradePath() {
        List<Waypoint> path = new List<Waypoint>();
        path.AddRange(pathHolder.GetPath("npc" + Random.Range(1, 3)).pathWaypoints);
        path.AddRange(pathHolder.GetPath("npc" + Random.Range(1, 3)).getFlippedWaypoints());
        return path;
    }
    /// <summary>
    /// Linear search by key; if no setting matches, the first setting is returned.
    /// </summary>
    public PriceSetter.PriceSetting GetSettingOf(string key) {
        for(int i=0;i<settings.Length;i++) {
            if(settings[i].key == key) {
                return settings[i];
            }
        }
        return settings[0];
    }

    public void CustomerVisiting(GameObject potentialCustomer) {
        Customer customer = potentialCustomer.GetComponent<Customer>();
        // The flag limits each customer to one roll, even when the path brings it past the trade
        // waypoint again.
        if (customer != null && !customer.attemptedpurchase) {
            customer.attemptedpurchase = true;
            // -1 means there is nothing left to buy.
            int purchased = confirmedTradeContainer.GetRandomItemIndex();
            if (purchased != -1) {
                ColdwildPoolManager.Create(EffectDirector.activeDirector.thinkingPrefab, customer.transform.position + new Vector3(0, 10.0f), Quaternion.identity);
                // The customer stops for the same 1.5 s used to space out arrivals while the
                // thinking effect plays.
                customer.GetComponent<WaypointFollower>().HoldUp(INTERVAL_BETWEEN_TRADER_ASSIGNMENTS, null);
                string itemKey=confirmedTradeContainer.GetItemAt(purchased).key;
                PriceSetter.PriceSetting setting=GetSettingOf(itemKey);
                // Success chance is the item's salePercentage plus the market-success skill bonus;
                // for example, 0.4 plus 0.1 gives a 50% chance.
                if(Random.Range(0.0f,1.0f) < setting.salePercentage+ Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MARKET_SUCCESS_PERCENTAGE_SKILL_ID].getPercentageBasedOnLevelEffects()) {
                    // Buys 1 or 2 units, since the integer maximum is exclusive.
                    int amountPruchased = UnityEngine.Random.Range(1, 3);
                    // Stock and economy change at the moment of the roll; the crate, the effects
                    // and the money follow later in callbacks.
                    ResourceContainer.StoredItem purchasedItem=confirmedTradeContainer.RemoveAt(purchased, amountPruchased);
                    Profile p = Profile.getInstance();
                    Economy.ReduceItemAmount(p.activeSession.economy.averagePricingTablePlayer, itemKey, amountPruchased);
                    p.activeSession.economy.IncreaseSupply(itemKey, amountPruchased);
                    customer.TriggerPurchase(1.0f, () => {
                        if(purchasedItem != null) {
                            Human.CarriedItem itemTaken = new Human.CarriedItem();
                            // A stored crate is reused only while storage holds more crates than
                            // there are items left; otherwise a fresh crate is created from the
                            // pool.
                            if (crateStorage.crates.Count>confirmedTradeContainer.ItemAmount()) {
                                itemTaken.crateObject=crateStorage.TakeCrate();
                            }
                            else {
                                itemTaken.crateObject = ColdwildPoolManager.Create(crewRenderer.cratePrefab, customer.transform.position, Quaternion.identity);
                            }

                            itemTaken.itemData = purchasedItem;
                            itemTaken.crateObject.transform.position = customer.transform.position + new Vector3(0, 3.5f);
                            customer.GetComponent<Human>().Take(itemTaken);
                            EffectDirector.activeDirector.FlyUpCoins(potentialCustomer, EffectDirector.activeDirector.uiGoldPanel, 1, 1);
                            EffectDirector.activeDirector.CreateFlyingText("-" + purchasedItem.amount.ToString(), ResourceLoader.activeLoader.GetResource(purchasedItem.key).icon, Camera.main.WorldToScreenPoint(customer.transform.position + new Vector3(0, -16.0f)), false, 2.0f, () => {
                                // Money is credited only when the flying text finishes: salePrice
                                // × amount × (1 + price skill). For example, 10 × 2 × 1.25 = 25;
                                // the int cast truncates fractions.
                                Profile.getInstance().activeSession.resources.ChangeMoneyBy((int) (setting.salePrice * purchasedItem.amount * (1.0f + Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.MARKET_PRICE_SKILL_ID].getPercentageBasedOnLevelEffects())));
                            });
                        }
                        
                    });
                    
                }
                else {
                    // A failed roll plays the cancel animation and sells nothing.
                    customer.TriggerCancel(1.0f);
                }

            }
        }
    }
}
