/*
 * Builds a scrollable list of visited islands that match a filter, sorts them by distance from a
 * reference point and lets the user pick one. Show records the window, the nav button and the
 * reference point, opens the menu with an overlay and calls Refresh. Each Filter method rebuilds
 * selectedIslands from the active session's map, sorts, refreshes and shows a toast when nothing
 * matched. Refresh clears the old rows before creating new ones and registers each row's button
 * with the gamepad menu under its row index. Closing reactivates the nav button before running any
 * caller callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class MapQuickNavMenu : MonoBehaviour
{
    /// <summary>
    /// Set by Show. Refresh and the row listeners dereference it whenever rows exist, so Show has
    /// to run before a filter produces results.
    /// </summary>
    private MapWindow mapWindow;
    private GameObject navBtn;

    /// <summary>
    /// Captured once on the first Show, so later Show and Close calls reuse that first recorded
    /// position instead of wherever the menu currently sits.
    /// </summary>
    private bool basePosSet;
    private Vector2 basePos;

    public List<IslandMapStruct> selectedIslands = new List<IslandMapStruct>();

    public RectTransform listContainer;
    public GamepadMultiRowMenu menu;
    public GameObject islandLinePrefab;
    public GameObject cityNamePrefab;
    public GameObject cityDistancePrefab;
    public GameObject cityIconPrefab;

    /// <summary>
    /// True only while the rows are taller than baseHeight; AdjustElement scrolls only in that
    /// case.
    /// </summary>
    private bool adjustable = false;
    public MapFilterMenu mapFilter;
    public ScrollRect scrollableRect;
    /// <summary>
    /// -1 marks the value as unset. OnEnable reads the container height while the value is below 1,
    /// so a zero height is read again on each enable.
    /// </summary>
    private float baseHeight = -1;
    /// <summary>
    /// Reference point for both sorting and the distance column. It stays at the origin until Show
    /// sets it.
    /// </summary>
    private Vector2 centerDistancePoint = new Vector2(0, 0);

    /// <summary>
    /// Horizontal offsets in row-local units for the line, the type icon, the name button and the
    /// distance text.
    /// </summary>
    const float BASE_X = 0f;
    const float ISLAND_X = 15f;
    const float CITY_X = 31f;

    const float CITY_DISTANCE_X = 147f;

    /// <summary>
    /// Orders islands by distance to the reference point. The difference is rounded to an int, so
    /// distances of 10.2 and 10.6 give round(-0.4) = 0 and compare as equal.
    /// </summary>
    private class TownRowDistanceComparer : IComparer<IslandMapStruct>
    {
        private Vector2 referencePoint;

        public TownRowDistanceComparer(Vector2 _referencePoint)
        {
            referencePoint = _referencePoint;
        }

        public int Compare(IslandMapStruct x, IslandMapStruct y)
        {
            return Mathf.RoundToInt(Vector2.Distance(x.mapPos, referencePoint) - Vector2.Distance(y.mapPos, referencePoint));
        }
    }

    private void OnEnable()
    {
        if(baseHeight < 1)
        {
            baseHeight = listContainer.rect.height;
        }
    }

    public void SelectFilter()
    {
        mapFilter.Show(this);
    }

    public void FilterOwnership(IslandMapStruct.Ownership ownership)
    {
        selectedIslands.Clear();
        // Only islands of the active session's current map that are marked visited are considered.
        GameMap curr_map = Profile.getInstance().activeSession.currentMap;
        foreach (IslandMapStruct curr in curr_map.islands)
        {
            if (curr.visited && curr.ownership == ownership)
            {
                selectedIslands.Add(curr);
            }

        }
        SortByDistance();
        Refresh();

        if (selectedIslands.Count == 0)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"), false, false);
        }
    }

    public void FilterByBuilding(string buildingType)
    {
        selectedIslands.Clear();
        GameMap curr_map = Profile.getInstance().activeSession.currentMap;
        foreach (IslandMapStruct curr in curr_map.islands)
        {
            // This key is not a tile type itself. It matches an island holding at least one of the
            // four listed tiles, and any other string is looked up directly.
            if (buildingType == "coldwild_griette_statues")
            {
                if (curr.visited
                    && (
                        curr.GetFirstTileWithType("coldwild_griette_builder", false) != null
                        || curr.GetFirstTileWithType("coldwild_griette_explorer", false) != null
                        || curr.GetFirstTileWithType("coldwild_griette_merchant", false) != null
                        || curr.GetFirstTileWithType("coldwild_griette_musician", false) != null
                    )
                )
                {
                    selectedIslands.Add(curr);
                }
            }
            else
            {
                if (curr.visited && curr.GetFirstTileWithType(buildingType, false) != null)
                {
                    selectedIslands.Add(curr);
                }
            }
        }
        SortByDistance();
        Refresh();

        if (selectedIslands.Count == 0)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"), false, false);
        }
    }

    public void FilterByCities()
    {
        selectedIslands.Clear();
        GameMap curr_map = Profile.getInstance().activeSession.currentMap;
        foreach (IslandMapStruct curr in curr_map.islands)
        {
            if (curr.visited && curr.islandType == IslandMapStruct.IslandType.City)
            {
                selectedIslands.Add(curr);
            }
        }
        SortByDistance();
        Refresh();

        if (selectedIslands.Count == 0)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"), false, false);
        }
    }

    public void FilterBySpecials()
    {
        selectedIslands.Clear();
        GameMap curr_map = Profile.getInstance().activeSession.currentMap;
        foreach (IslandMapStruct curr in curr_map.islands)
        {
            if (curr.visited)
            {
                if (curr.GetFirstTileWithType("coldwild_hugefish", false) != null
                    || curr.GetFirstTileWithType("coldwild_postoffice", false) != null
                    || curr.GetFirstTileWithType("coldwild_hands", false) != null
                    || curr.GetFirstTileWithType("coldwild_lighthouse", false) != null
                    || curr.GetFirstTileWithType("coldwild_shipwreck", false) != null
                    || curr.GetFirstTileWithType("coldwild_wisemen", false) != null
                    || curr.GetFirstTileWithType("coldwild_botanical", false) != null
                    || curr.GetFirstTileWithType("coldwild_mansion", false) != null
                    || curr.GetFirstTileWithType("coldwild_carrot", false) != null)
                {
                    // An island with this tile counts only if its x lies below 90% of the map
                    // width. With a width of 1000, x = 800 is kept and x = 950 is dropped. The
                    // other special tiles have no position limit.
                    if(curr.GetFirstTileWithType("coldwild_hugefish", false) != null)
                    {
                        if(curr.mapPos.x < curr_map.GetMapW() * 0.9f)
                        {
                            selectedIslands.Add(curr);
                        }
                    }
                    else
                    {
                        selectedIslands.Add(curr);
                    }
                }
            }
        }
        SortByDistance();
        Refresh();

        if (selectedIslands.Count == 0)
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_visited_islands_found"), false, false);
        }
    }

    private void SortByDistance()
    {
        // A new comparer is built on each call, so it uses the current centerDistancePoint.
        selectedIslands.Sort(new TownRowDistanceComparer(centerDistancePoint));
    }

    public void Show(MapWindow _window, GameObject _navBtn, Vector2 _distPoint)
    {
        MusicHolder.instance.PlayButtonConfirm();
        mapWindow = _window;
        centerDistancePoint = _distPoint;
        navBtn = _navBtn;

        // This block runs only on the first Show, so basePos is never overwritten afterwards.
        if (!basePosSet)
        {
            basePosSet = true;
            basePos = (menu.transform as RectTransform).anchoredPosition;
        }

        // The indicator is hidden at scale zero while opening. The completion delegate restores it
        // only when there are rows to point at.
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        // Passes a position 250 units left of basePos together with basePos itself. Close uses the
        // same offset position.
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate ()
        {
            if(selectedIslands.Count > 0)
            {
                menu.selectionIndicator.transform.localScale = Vector3.one;
                menu.RefreshIndicator();
            }
        }, basePos, true, true, false);
        // Show does not clear selectedIslands, so the list reappears with the result of the last
        // filter applied.
        Refresh();
    }

    public void Close()
    {
        Close(null);
    }

    public void Close(Util.VoidCallback callback)
    {
        // The delegate reactivates navBtn first and then runs the caller's callback. Row clicks
        // rely on this to focus or move the map once the menu has closed.
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate ()
        {
            navBtn.gameObject.SetActive(true);
            if (callback != null)
            {
                callback();
            }
        }, 0.33f, true, true);
    }

    /// <summary>
    /// Rows stack downward 30 units apart: row 0 sits at y = -1 and row 3 at -91. The total height,
    /// by contrast, sums each row's actual sizeDelta.y.
    /// </summary>
    Vector2 getLinepos(int lineIdx)
    {
        return new Vector2(BASE_X, (-30 * lineIdx) - 1);
    }

    private void Refresh()
    {
        // The indicator is moved out of listContainer so that clearing the container's children
        // does not remove it. It is put back afterwards.
        menu.selectionIndicator.transform.SetParent(transform);
        // Each row's children (icon, name, distance) are cleared first, walking backwards, and
        // then the rows themselves.
        for (int i = listContainer.childCount - 1; i >= 0; i--)
        {
            Util.ReturnAllChildren(listContainer.GetChild(i));
        }
        Util.ReturnAllChildren(listContainer);
        menu.selectionIndicator.transform.SetParent(listContainer);

        float height = 0;
        // Clearing the buttons keeps the menu indices in step with the loop index i.
        menu.ClearButtons(false, false);

        GameSession session = Profile.getInstance().activeSession;

        for (int i = 0; i < selectedIslands.Count; i++)
        {
            IslandMapStruct island = selectedIslands[i];
            GameObject line = ColdwildPoolManager.Create(islandLinePrefab, Vector3.zero, Quaternion.identity);
            line.transform.SetParent(listContainer);
            line.transform.localScale = Vector3.one;
            RectTransform lineRect = (line.transform as RectTransform);
            lineRect.anchoredPosition = getLinepos(i);
            height += lineRect.sizeDelta.y;

            GameObject islandIcon = ColdwildPoolManager.Create(cityIconPrefab, Vector3.zero, Quaternion.identity);
            islandIcon.transform.SetParent(lineRect);
            islandIcon.transform.localScale = Vector3.one;
            // The icon comes from the window by island type and is sized to the sprite's pixel
            // rect, without scaling.
            islandIcon.GetComponent<Image>().sprite = mapWindow.getIcon(selectedIslands[i].islandType);
            RectTransform iconRect = (islandIcon.transform as RectTransform);
            iconRect.anchoredPosition = new Vector2(ISLAND_X, 0);
            iconRect.sizeDelta = new Vector2(islandIcon.GetComponent<Image>().sprite.rect.width, islandIcon.GetComponent<Image>().sprite.rect.height);

            GameObject cityName = ColdwildPoolManager.Create(cityNamePrefab, Vector3.zero, Quaternion.identity);
            cityName.transform.SetParent(lineRect);
            cityName.transform.localScale = Vector3.one;
            cityName.GetComponentInChildren<TextMeshProUGUI>().text = island.name;
            (cityName.transform as RectTransform).anchoredPosition = new Vector2(CITY_X, -1);
            Button cityButton = cityName.GetComponent<Button>();
            // The button is registered under row index i, so gamepad order matches the sorted
            // distance order.
            menu.Add(cityButton, i);
            // Each closure needs its own copy. Closures capturing the for-loop variable i would
            // all read its final value.
            int clickIndex = i;
            // Assigning a fresh event drops any listeners already attached to this button.
            Button.ButtonClickedEvent buttonEvent = new Button.ButtonClickedEvent();
            buttonEvent.AddListener(delegate ()
            {
                // In caravan island choice mode, the menu closes and the map then focuses and
                // marks the island and sets it in the caravan menu. Otherwise the menu closes and
                // the ship sails only when no caravan is selected; if one is selected, the click
                // does nothing.
                if (mapWindow.GetMapMode() == MapWindow.MapMode.CaravanIslandChoice)
                {
                    Close(delegate ()
                    {
                        mapWindow.FocusMap((mapWindow.islands[selectedIslands[clickIndex].islandId].transform as RectTransform).anchoredPosition, true, false, 0, 1f);
                        mapWindow.MarkIsland(selectedIslands[clickIndex].islandId);
                        mapWindow.caravanMenu.SetActiveIsland(selectedIslands[clickIndex].islandId);
                    });
                }
                else
                {
                    if (mapWindow.selectedCaravan == null)
                    {
                        Close(delegate ()
                        {
                            RectTransform targetTransform = mapWindow.islands[selectedIslands[clickIndex].islandId].transform as RectTransform;
                            if (Profile.getInstance().activeSession.getPlayerShip().hasFuel())
                            {
                                // The target is the island's anchored position shifted right by
                                // its width, so an island at (100, 50) with width 40 gives (140,
                                // 50). Without fuel, the menu still closes but neither the move
                                // nor the focus happens.
                                mapWindow.MoveTowardsWithRouteDrawn(new Vector2(targetTransform.anchoredPosition.x + targetTransform.sizeDelta.x, targetTransform.anchoredPosition.y));
                                mapWindow.FocusMap(targetTransform.anchoredPosition, true, false, 0, 1f);
                            }
                        });
                    }
                }
            });
            cityButton.onClick = buttonEvent;
            EventTrigger trigger = cityName.GetComponent<EventTrigger>();
            // Pointer hover and gamepad selection share this listener, so both focus the island,
            // show its info and pan the map to it.
            Util.VoidCallback enterListener = delegate ()
            {
                RectTransform targetTransform = mapWindow.getIslandWithid(selectedIslands[clickIndex].islandId).transform as RectTransform;
                mapWindow.FocusIslandWithGamepad(selectedIslands[clickIndex].islandId);
                mapWindow.DisplayIslandInfo(selectedIslands[clickIndex].islandId, false, false);
                mapWindow.FocusMap(targetTransform.anchoredPosition, true, false, 0, 1f);
            };
            // The triggers are cleared before adding listeners so they do not pile up across
            // refreshes.
            trigger.triggers.Clear();
            Util.AddEventTriggerListener(trigger, EventTriggerType.PointerEnter, enterListener);
            Util.AddEventTriggerListener(trigger, EventTriggerType.Select, enterListener);

            GameObject cityDistance = ColdwildPoolManager.Create(cityDistancePrefab, Vector3.zero, Quaternion.identity);
            cityDistance.transform.SetParent(lineRect);
            cityDistance.transform.localScale = Vector3.one;
            (cityDistance.transform as RectTransform).anchoredPosition = new Vector2(CITY_DISTANCE_X, 0);
            // Shows the rounded straight-line distance from the reference point. An offset of (3,
            // 4) displays "5".
            cityDistance.GetComponent<TextMeshProUGUI>().text = Mathf.RoundToInt(Vector2.Distance(centerDistancePoint, island.mapPos)).ToString();
        }

        // SetX(0) and the visible indicator are applied only when at least one row exists;
        // otherwise the indicator is deactivated.
        if (selectedIslands.Count > 0)
        {
            menu.SetX(0);
            menu.selectionIndicator.gameObject.SetActive(true);
            menu.selectionIndicator.transform.localScale = Vector3.one;
            menu.RefreshIndicator();
        }
        else
        {
            menu.selectionIndicator.gameObject.SetActive(false);
        }

        // The container gets only the excess height. With baseHeight 300 and twelve 30-unit rows,
        // height is 360, sizeDelta.y becomes 60 and scrolling is enabled; at or below 300 the
        // value is 0.
        if(height > baseHeight)
        {
            adjustable = true;
            listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, height - baseHeight);
        }
        else
        {
            adjustable = false;
            listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, 0);
        }
        // A normalized y of 1 is the top of the ScrollRect, so every rebuild starts scrolled to
        // the first row.
        scrollableRect.normalizedPosition = new Vector2(0, 1);
    }

    public void AdjustElement()
    {
        // Scrolls with button presses only when the rows overflow.
        if(adjustable)
        {
            menu.ScrollwithButtonPress(scrollableRect, listContainer);
        }
    }
}
