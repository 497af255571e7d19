/*
 * Builds and runs a trade price comparison table. It shows one row per discovered town, with its
 * distance, trade post refresh day and a price icon for each discovered resource. Init builds
 * every row once from the price discovery data and the active session. Show opens the panel, runs
 * Init on the first call only, then recomputes distances and rebuilds gamepad navigation. The sort
 * buttons reorder the shared townRows list with reusable comparers and move each row's line to its
 * new slot. Clicking or hovering a town name drives the optional map window given to Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using Rewired;

public class PriceComparer : MonoBehaviour
{
    public GameObject cityNamePrefab;
    public GameObject cityDistancePrefab;
    public GameObject priceInfoPrefab;
    public GameObject dayInfoPrefab;
    public GameObject resourceIconPrefab;
    public GameObject missingResourceIconPrefab;
    public GameObject activeCityMarkerPrefab;
    public GameObject darkBackgroundPrefab;
    public GameObject lineBackgroundPrefab;
    public GameObject overlayRowPrefab;

    public RectTransform rightPanel;
    public RectTransform bottomPanel;

    public Sprite[] daySprites;
    public Sprite[] priceSprites;
    public Sprite itemNotAvailableSprite;

    public RectTransform iconRow;
    public RectTransform overlay;

    public ScrollRect scrollableRect;
    /// <summary>
    /// Base vertical offset for the bottom panel's top edge, before 30 units are subtracted for
    /// each town row.
    /// </summary>
    const float BASE_Y = -76f;
    const float ROW_BASE_Y = 0;
    const float BASE_X = 25;
    Rewired.Player inputHandler;
    const float BOTTOM_PANEL_RESOURCE_X = 230;
    const float RESOURCE_BASE_X = 212;
    const float CITY_DISTANCE_X = 168f;
    const float PANEL_RESOCE_Y = -6f;


    /// <summary>
    /// Horizontal spacing between resource columns, shared by the header icons, the row price icons
    /// and the panel widths.
    /// </summary>
    const float RESOURCE_GAP = 58;

    public GamepadMultiRowMenu menu;
    /// <summary>
    /// Above this many towns the overlay grows taller so the scroll rect has room to scroll.
    /// </summary>
    private const int MAX_TOWNS_IN_SCROLLBAR = 16;
    /// <summary>
    /// Row records in display order; sorting reorders this list, and a row's slot here sets its
    /// vertical position.
    /// </summary>
    List<TownRowRecord> townRows = new List<TownRowRecord>();
    public List<Button> sortButtons;
    public Button sortByDistanceButton;
    PriceDiscovery priceDiscovery;
    private TownRowPriceComparer activePriceComparer;
    private TownRowDistanceComparer activeDistanceComparer;
    private bool initialized = false;
    private Vector2 measurableCenterPoint;
    private MapWindow mapWindow;
    private const float SCROLL_SPEED = 0.5f;
    private const float SCROLL_DELAY = 0.2f;

    /// <summary>
    /// Builds the whole table: header sort icons, placeholder icons, row backgrounds, then one row
    /// per discovered town with its click and hover handlers. Show calls it only once, so pooled
    /// objects are not created again on later openings.
    /// </summary>
    public void Init(PriceDiscovery pd, GameSession activeSession, bool enableClicks)
    {
        inputHandler = ReInput.players.GetPlayer(0);
        priceDiscovery = pd;
        // The menu and the sort button list are reset, and the distance button is always the first
        // sort button.
        menu.ClearButtons();
        sortButtons.Clear();
        sortButtons.Add(sortByDistanceButton);
        menu.Add(sortByDistanceButton);
        //Generate sort Buttons
        int idx = 0;
        foreach (KeyValuePair<string, PriceDiscovery.PriceInfo> kvp in pd.discoveredPrices)
        {
            GameObject icon = ColdwildPoolManager.Create(resourceIconPrefab, Vector3.zero, Quaternion.identity);
            icon.transform.SetParent(iconRow);
            icon.transform.localScale = Vector3.one;
            // GetComponentsInChildren also returns the root object's own Image, so index 1 sets
            // the second Image found, not the first.
            icon.GetComponentsInChildren<Image>()[1].sprite = ResourceLoader.activeLoader.GetResource(kvp.Key).icon;
            
            UnityEngine.UI.Button.ButtonClickedEvent buttonEvent = new Button.ButtonClickedEvent();
            // Each pass of a C# foreach has its own kvp, so each button sorts by its own resource
            // key.
            buttonEvent.AddListener(delegate () { sortByPrice(kvp.Key); }  );
            Button b = icon.GetComponent<Button>();
            b.onClick = buttonEvent;
            sortButtons.Add(b);
            menu.Add(b);
            

            (icon.transform as RectTransform).anchoredPosition = new Vector2(RESOURCE_BASE_X + RESOURCE_GAP * idx, PANEL_RESOCE_Y);
            idx++;
        }

        // Both panels widen with the number of discovered resources; with 5 resources the width is
        // 230 + 58 * 5 - 6 = 514.
        bottomPanel.sizeDelta = new Vector2( BOTTOM_PANEL_RESOURCE_X + RESOURCE_GAP * idx - 6, bottomPanel.sizeDelta.y);
        rightPanel.offsetMin = new Vector2(BOTTOM_PANEL_RESOURCE_X + RESOURCE_GAP * idx - 6, 12);

        // Slots from the first undiscovered position up to the total count of possible resources
        // get a placeholder icon, so the header always shows every slot.
        for (int xx = idx; xx < TradePostTileStruct.possible_resource_ids.Length; xx++){
            GameObject icon = ColdwildPoolManager.Create(missingResourceIconPrefab, Vector3.zero, Quaternion.identity);
            icon.transform.SetParent(iconRow);
            icon.transform.localScale = Vector3.one;
            (icon.transform as RectTransform).anchoredPosition = new Vector2(RESOURCE_BASE_X + RESOURCE_GAP * xx, PANEL_RESOCE_Y);
        }

        // i also advances inside the body, so it moves by two each pass and a dark background sits
        // behind rows 0, 2, 4 and so on.
        for (int i = 0; i < pd.discoveredTowns.Count; i ++){
            GameObject lineBackground = ColdwildPoolManager.Create(darkBackgroundPrefab, Vector3.zero, Quaternion.identity);
            lineBackground.transform.SetParent(overlay);
            lineBackground.transform.localScale = Vector3.one;
            (lineBackground.transform as RectTransform).anchoredPosition = new Vector2(20f, -(30 * i) - 1);
            i++;
        }
        // Builds the content of each town row; i is both the row's slot and its index into
        // discoveredTowns.
        for (int i = 0; i < pd.discoveredTowns.Count; i++)
        {
            GameObject lineBackground = ColdwildPoolManager.Create(lineBackgroundPrefab, Vector3.zero, Quaternion.identity);
            lineBackground.transform.SetParent(overlay);
            lineBackground.transform.localScale = Vector3.one;
            RectTransform row = lineBackground.transform as RectTransform;
            row.anchoredPosition = getLinepos(i);


            GameObject cityName = ColdwildPoolManager.Create(cityNamePrefab, Vector3.zero, Quaternion.identity);
            cityName.transform.SetParent(row);
            cityName.transform.localScale = Vector3.one;
            cityName.GetComponentInChildren<TextMeshProUGUI>().text = activeSession.currentMap.islands[pd.discoveredTowns[i]].name;
            RectTransform t = cityName.transform as RectTransform;
            t.anchoredPosition = new Vector2(21f, ROW_BASE_Y);

            GameObject cityDistance = ColdwildPoolManager.Create(cityDistancePrefab, Vector3.zero, Quaternion.identity);
            cityDistance.transform.SetParent(row);
            cityDistance.transform.localScale = Vector3.one;
            (cityDistance.transform as RectTransform).anchoredPosition = new Vector2(CITY_DISTANCE_X, ROW_BASE_Y);


            Button cityNameB = cityName.GetComponent<Button>();
            // The record keeps i as the town index, which stays fixed while sorting changes the
            // record's place in townRows.
            townRows.Add( new TownRowRecord( lineBackground, cityNameB, i,  cityDistance.GetComponent<TextMeshProUGUI>() ));

            // City buttons go in menu row i + 1, because row 0 holds the sort buttons.
            menu.Add(cityName.GetComponent<Button>(), i + 1);

            // A for loop's i is one variable shared by every closure, so this per-pass copy keeps
            // each handler tied to its own town.
            int clickIndex = i;
            UnityEngine.UI.Button.ButtonClickedEvent buttonEvent = new Button.ButtonClickedEvent();
            buttonEvent.AddListener(delegate ()
            {
                // In caravan office hide mode, or while a caravan is selected, a click only acts
                // in CaravanIslandChoice mode: it closes the panel, then focuses and marks the
                // island and sets it as the caravan menu's target. With neither condition, the
                // click closes the panel and moves the player toward the island if the ship has
                // fuel.
                if (mapWindow.caravanOfficeModeHideEnabled)
                {
                    if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
                    {
                        // The map actions run in Close's callback, so they happen after the
                        // overlay has finished closing.
                        Close(delegate ()
                        {
                            mapWindow.FocusMap((mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform).anchoredPosition, true);
                            mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
                            mapWindow.caravanMenu.SetActiveIsland(pd.discoveredTowns[clickIndex]);
                        });
                    }
                }
                else if (mapWindow.selectedCaravan != null)
                {
                    if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
                    {
                        Close(delegate ()
                        {
                            mapWindow.FocusMap((mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform).anchoredPosition, true);
                            mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
                            mapWindow.caravanMenu.SetActiveIsland(pd.discoveredTowns[clickIndex]);
                        });
                    }
                } 
                else
                {
                    Close(delegate ()
                    {
                        if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
                        {
                           var islandRect = mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform;
                           // The target point is shifted right by the island's width from its
                           // anchored position.
                           mapWindow.MoveTowardsWithRouteDrawn(new Vector2(islandRect.anchoredPosition.x + islandRect.sizeDelta.x, islandRect.anchoredPosition.y));
                           mapWindow.FocusMap(islandRect.anchoredPosition, true);
                        }
                       
                    });

                }
                
                
            });
            cityNameB.onClick = buttonEvent;

            EventTrigger eventTrigger = cityName.GetComponent<EventTrigger>();
            // mapWindow is read when the event fires, not when the row is built, so hovering
            // follows whatever window the latest Show call passed in.
            Util.VoidCallback onHoverCallback = delegate ()
            {
                if (mapWindow == null)
                {
                    return;
                }
                RectTransform islandRect = mapWindow.islands[pd.discoveredTowns[clickIndex]].transform as RectTransform;
                mapWindow.FocusIslandWithGamepad(pd.discoveredTowns[clickIndex]);
                
                mapWindow.FocusMap(islandRect.anchoredPosition, true);
                mapWindow.MarkIsland(pd.discoveredTowns[clickIndex]);
            };

            // Triggers are cleared first so a pooled object reused here keeps no listeners from
            // earlier use.
            eventTrigger.triggers.Clear();
            if (enableClicks)
            {
                Util.AddEventTriggerListener(eventTrigger, EventTriggerType.PointerEnter, onHoverCallback);
                Util.AddEventTriggerListener(eventTrigger, EventTriggerType.Select, onHoverCallback);
            }
            
            // The active city marker appears only while the player is on an island screen and that
            // island is this row's town.
            if(activeSession.currentScreen == GameSession.CURRENT_SCREEN.ISLAND && activeSession.islandId == pd.discoveredTowns[i]){
                GameObject activeCityMarker = ColdwildPoolManager.Create(activeCityMarkerPrefab, Vector3.zero, Quaternion.identity);
                activeCityMarker.transform.SetParent(row);
                activeCityMarker.transform.localScale = Vector3.one;
                RectTransform rt = activeCityMarker.transform as RectTransform;                
                // The marker's x is taken from the city name's width, so it sits against the right
                // edge of the name area.
                rt.anchoredPosition = new Vector2( BASE_X + t.sizeDelta.x - rt.sizeDelta.x - 12f, -6);
            }
        
            // A town with no trade post tile gets no day icon, and all of its price cells show the
            // not-available sprite.
            TradePostTileStruct activeTradePost = activeSession.currentMap.islands[pd.discoveredTowns[i]].GetFirstTileWithType("coldwild_tradepost", false) as TradePostTileStruct;
            if (activeTradePost != null)
            {
                GameObject dayInfo = ColdwildPoolManager.Create(dayInfoPrefab, Vector3.zero, Quaternion.identity);
                dayInfo.transform.SetParent(row);
                dayInfo.transform.localScale = Vector3.one;

                // refreshDay is used directly as an index into daySprites.
                dayInfo.GetComponent<Image>().sprite = daySprites[activeTradePost.refreshDay];
                t = dayInfo.transform as RectTransform;
                t.anchoredPosition = new Vector2(136, 2);
            }

            // idx is reused from the header loop and reset, so price columns line up with the
            // header icons 58 units apart.
            idx = 0;
            foreach (KeyValuePair<string, PriceDiscovery.PriceInfo> kvp in pd.discoveredPrices)
            {
                GameObject priceInfo = ColdwildPoolManager.Create(priceInfoPrefab, Vector3.zero, Quaternion.identity);
                priceInfo.transform.SetParent(row);
                priceInfo.transform.localScale = Vector3.one;
                (priceInfo.transform as RectTransform).anchoredPosition = new Vector2(RESOURCE_BASE_X + 14 + (RESOURCE_GAP * idx), -1);

                // -1 means no price, either because the town has no trade post or because
                // GetPriceIndex returned -1 for this item.
                int priceIndex = -1;
                if (activeTradePost != null)
                {
                    priceIndex = activeTradePost.GetPriceIndex(kvp.Key);
                }

                if (priceIndex == -1)
                {
                    priceInfo.GetComponent<Image>().sprite = itemNotAvailableSprite;
                }
                else
                {
                    // The perceived index, not the raw price index, picks the price sprite.
                    priceInfo.GetComponent<Image>().sprite = priceSprites[pd.GetPerceivedPriceIndex(kvp.Key, priceIndex)];
                }

                idx++;
            }

            GameObject background = ColdwildPoolManager.Create(overlayRowPrefab, Vector3.zero, Quaternion.identity);
            background.transform.SetParent(overlay);
            background.transform.localScale = Vector3.one;
            (background.transform as RectTransform).anchoredPosition = new Vector2(19f, -(30 * i) + 1);

        }



        // With 20 towns the overlay height becomes 30 * (20 - 16) + 10 = 130.
        if (pd.discoveredTowns.Count > MAX_TOWNS_IN_SCROLLBAR)
        {
            overlay.sizeDelta = new Vector2(overlay.sizeDelta.x, 30 * (pd.discoveredTowns.Count - MAX_TOWNS_IN_SCROLLBAR) + 10 );
        }
        // A normalized y of 1 is the top of a ScrollRect, so the list opens scrolled to the top.
        scrollableRect.normalizedPosition = new Vector2(0, 1);
        // The bottom panel's top edge moves down 30 units per town; with 3 towns it sits at -76 -
        // 90 = -166.
        bottomPanel.offsetMax = new Vector2(bottomPanel.offsetMax.x, BASE_Y - (30 * pd.discoveredTowns.Count));
        bottomPanel.offsetMin = new Vector2(12f, 12f);
        rightPanel.offsetMax = new Vector2(-12f, -12f);
    }    

    /// <summary>
    /// Rows are 30 units apart starting at y = -1, so row 2 sits at (0, -61).
    /// </summary>
    Vector2 getLinepos(int lineIdx)
    {
        return new Vector2(0, -(30*lineIdx) - 1);
    }

    /// <summary>
    /// Clicking the key already sorted by flips the direction; clicking a new key starts
    /// descending. The comparer is created once and reused.
    /// </summary>
    void sortByPrice(string key)
    {
        if (activePriceComparer == null)
        {
            activePriceComparer = new TownRowPriceComparer(priceDiscovery, key, false);
        } else if (activePriceComparer.currentlyComparedItem == key)
        {
          activePriceComparer.asc = !activePriceComparer.asc;  
        } else
        {
            activePriceComparer.currentlyComparedItem = key;
            activePriceComparer.asc = false;
        }

        townRows.Sort(activePriceComparer);
        RefreshRows();
    }
    /// <summary>
    /// The first call sorts ascending and each later call flips the direction. Only row positions
    /// are updated here; menu navigation is not rebuilt as it is in RefreshRows.
    /// </summary>
    public void sortByDistance()
    {
        if (activeDistanceComparer == null)
        {
            activeDistanceComparer = new TownRowDistanceComparer(true);
        }
        else
        {
            activeDistanceComparer.asc = !activeDistanceComparer.asc;
        }

        townRows.Sort(activeDistanceComparer);
        for (int i = 0; i < townRows.Count; i++)
        {
            (townRows[i].rowLine.transform as RectTransform).anchoredPosition = getLinepos(i);
        }
    }

    /// <summary>
    /// Rebuilds gamepad navigation in the current row order and moves each row line to its slot.
    /// Without a map window the city buttons are made non-interactable and are left out of the
    /// menu.
    /// </summary>
    private void RefreshRows()
    {
        menu.ClearButtons();
        for (int i = 0; i < sortButtons.Count; i++)
        {
            menu.Add(sortButtons[i]);
        }

        for (int i = 0; i < townRows.Count; i++)
        {
            (townRows[i].rowLine.transform as RectTransform).anchoredPosition = getLinepos(i);
            if (mapWindow != null)
            {
                townRows[i].cityNameButton.interactable = true;
                menu.Add(townRows[i].cityNameButton, i + 1);
            }
            else {
                //Make button *non-NAVIGABLE*
                townRows[i].cityNameButton.interactable = false;
            } 
        }
    }


    /// <summary>
    /// The selection indicator is hidden during the opening animation and shown again in the
    /// completion callback.
    /// </summary>
    public void Show(Vector2 _measurableCenterPoint, MapWindow window = null)
    {
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.OpenWithOverlay(gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), delegate() {
            menu.selectionIndicator.transform.localScale = Vector3.one;
            menu.RefreshIndicator();
        });

        // mapWindow is set before Init so that RefreshRows, called later in this method, sees the
        // current window; it may be null.
        mapWindow = window;
        if (!initialized)
        {
            Init(Profile.getInstance().activeSession.priceDiscovery, Profile.getInstance().activeSession, true);
            initialized = true;
        }
        
        measurableCenterPoint = _measurableCenterPoint;
        // Distances must be set before any distance sort, since the comparer only reads the stored
        // values.
        RefreshDistances(measurableCenterPoint);
        RefreshRows();
        scrollableRect.normalizedPosition = new Vector2(0, 1);
      
    }

    private void RefreshDistances(Vector2 center)
    {
        foreach (TownRowRecord trr in townRows)
        {
            // discoveredTownIndex maps the record back to its island, so this stays correct after
            // rows have been sorted.
            trr.SetDistance( Vector2.Distance(center,  Profile.getInstance().activeSession.currentMap.islands[priceDiscovery.discoveredTowns[trr.discoveredTownIndex]].mapPos) );
        }
    }

    public void CloseNoCb()
    {
        Close(null);
    }

    /// <summary>
    /// The menu is made non-interactable at once, and cb runs only after the close animation ends;
    /// a null cb is skipped.
    /// </summary>
    public void Close(Util.VoidCallback cb = null)
    {
        menu.interactable = false;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.CloseWithOverlay(gameObject, menu.transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), delegate () {
            if (cb != null)
            {
                cb();
            }
        });
    }

    /// <summary>
    /// A positive scrollDir scrolls down. At 60 fps each frame moves 0.5 * 0.0167 ≈ 0.008, and the
    /// result is clamped to the range 0 to 1.
    /// </summary>
    public void ScrollGamepad(float scrollDir)
    {
        float target = scrollableRect.normalizedPosition.y - SCROLL_SPEED * Time.deltaTime * scrollDir;
        if (target < 0)
        {
            target = 0;
        }
        else if (target > 1) {
            target = 1;
        }
        scrollableRect.normalizedPosition = new Vector2(0, target);
    }

    /// <summary>
    /// The amount is subtracted from y, clamped at the bottom (0).
    /// </summary>
    public void ScrollDown(float amount = 0.1f)
    {
        scrollableRect.normalizedPosition = new Vector2(0, Mathf.Max(0,  scrollableRect.normalizedPosition.y - amount));
    }

    /// <summary>
    /// The amount is added to y, clamped at the top (1).
    /// </summary>
    public void ScrollUp(float amount = 0.1f)
    {
        scrollableRect.normalizedPosition = new Vector2(0, Mathf.Min(1, scrollableRect.normalizedPosition.y + amount));
    }

    /// <summary>
    /// Runs every frame: holding R1 scrolls up, and holding R2 scrolls down when R1 is not held.
    /// </summary>
    void Update()
    {
        if (inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
        {
            ScrollGamepad(-1);
        }
        else if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
        {
            ScrollGamepad(1);
        }
    }

    /// <summary>
    /// Scrolls with the menu's button selection, but only when there are more towns than the scroll
    /// bar shows without growing.
    /// </summary>
    public void AdjustElement()
    {
        if (Profile.getInstance().activeSession.priceDiscovery.discoveredTowns.Count > MAX_TOWNS_IN_SCROLLBAR)
        {
            menu.ScrollwithButtonPress(scrollableRect, overlay);
        }
    }

    /// <summary>
    /// Links a row's pooled objects to its town index and stores the rounded map distance used for
    /// sorting.
    /// </summary>
    private class TownRowRecord
    {
        public GameObject rowLine;
        public int distanceValue;
        public Button cityNameButton;
        public TextMeshProUGUI cityDistanceLabel;

        public int discoveredTownIndex;
        public TownRowRecord(GameObject row, Button _cityNameButton, int _discoveredTownIndex, TextMeshProUGUI _cityDistance)
        {
            distanceValue = 0;
            rowLine = row;
            discoveredTownIndex = _discoveredTownIndex;
            cityDistanceLabel = _cityDistance;
            cityNameButton = _cityNameButton;
        }

        /// <summary>
        /// Stores the distance rounded to an int, and shows it divided by 4 with integer division:
        /// 103.6 rounds to 104 and is shown as 26 km.
        /// </summary>
        public void SetDistance(float _dist)
        {
            distanceValue = Mathf.RoundToInt(_dist);
            cityDistanceLabel.text = (distanceValue / 4).ToString() + " km";
        }

    }
    private class TownRowDistanceComparer : IComparer<TownRowRecord>
    {
        public bool asc;

        public TownRowDistanceComparer(bool _asc)
        {
            asc = _asc;
        }
        /// <summary>
        /// Subtracts the stored integer distances, ascending or descending, and ties keep no set
        /// order.
        /// </summary>
        public int Compare(TownRowRecord x, TownRowRecord y)
        {
            if (asc)
            {
                return (x.distanceValue - y.distanceValue);
            }
            else
            {
                return (y.distanceValue - x.distanceValue);
            }
        }
    }

    private class TownRowPriceComparer : IComparer<TownRowRecord>
    {
        PriceDiscovery pd;

        public string currentlyComparedItem;
        public bool asc;
        public TownRowPriceComparer(PriceDiscovery _pd, string _currentlyComparedItem, bool _asc)
        {
            pd = _pd;
            currentlyComparedItem = _currentlyComparedItem;
            asc = _asc;
        }

        /// <summary>
        /// Orders by trade post price index for the compared item. Towns with no trade post or no
        /// price count as -1, so they come first in ascending order and last in descending order.
        /// </summary>
        public int Compare(TownRowRecord x, TownRowRecord y)
        {
            TradePostTileStruct xt = Profile.getInstance().activeSession.currentMap.islands[pd.discoveredTowns[x.discoveredTownIndex]].GetFirstTileWithType("coldwild_tradepost", false) as TradePostTileStruct;
            TradePostTileStruct yt = Profile.getInstance().activeSession.currentMap.islands[pd.discoveredTowns[y.discoveredTownIndex]].GetFirstTileWithType("coldwild_tradepost", false) as TradePostTileStruct;
            int xi = -1, yi = -1;
            if (xt != null)
            {
                xi = xt.GetPriceIndex(currentlyComparedItem);
            }
            if (yt != null)
            {
                yi = yt.GetPriceIndex(currentlyComparedItem);
            }

            if (asc)
            {
                return xi.CompareTo(yi);
            } else
            {
                return yi.CompareTo(xi);
            }
        }
    }
}
