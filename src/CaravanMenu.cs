/*
 * Builds and rebuilds a gamepad-navigable, scrollable menu for editing a caravan ship's route,
 * which is a list of route points, each tied to an island and an action type. Show stores the
 * ship, the close callback and the map window. Refresh then returns every pooled row to the pool
 * and calls one of four builders chosen by the current mode: the route overview, island choice,
 * action choice for the chosen island, or a wait-day choice. Adding a point runs overview, island
 * select (SetActiveIsland), action select, then a getClickEvent closure. That closure inserts the
 * point at currentActionIndex, opens an item exchange or the day list, and returns to the overview
 * through ContinuePlottingRoute. currentMenuMode, currentActionIndex and currentIslandChoice carry
 * state between these steps, so each must be set before the Refresh that reads it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;
using Rewired;
using Random = System.Random;

public class CaravanMenu : MonoBehaviour {

    /// <summary>
    /// Selects which builder Refresh runs; Index is the route overview, and the other modes are the
    /// steps of adding or editing one route point.
    /// </summary>
    private enum MenuMode{Index, IslandSelect, ActionSelect, DaySelect}

    /// <summary>
    /// Prefabs taken from ColdwildPoolManager for each kind of row; every row built from them is
    /// parented under contentTransform and handed back to the pool on the next Refresh.
    /// </summary>
    public GameObject actionButtonTemplate;
    public GameObject newObjectiveButtonTemplate;
    public GameObject navMenuButtonTemplate;
    public GameObject dayButtonTemplate;
    public GameObject existingActionTemplate;
    public GameObject caravanNoteTemplate;

    /// <summary>
    /// Gamepad menu whose rows are refilled on each Refresh; the row index passed to menu.Add
    /// decides navigation order, separately from where the row is drawn.
    /// </summary>
    public GamepadMultiRowMenu menu;
    public ScrollRect scrollableRect;
    public RectTransform contentTransform;
    /// <summary>
    /// Kept under contentTransform across refreshes, because Refresh skips it when pooling
    /// children; it is only hidden or shown, never recreated.
    /// </summary>
    public GameObject selector;
    public PriceComparer priceComparer;

    public ContainerControls containerControls;

    /// <summary>
    /// Ship whose activeCaravanRoute is edited in place; Show and AddNewActionAtTheEnd create an
    /// empty route if it is null.
    /// </summary>
    private ShipData caravanShip;
    private Util.VoidCallback onCloseCallback;
    private Util.VoidCallback onMapSelectionEnabled;

    /// <summary>
    /// Rewired player 0, fetched on the first Show; Update reads hotkeys from it, so Show has to
    /// run before Update needs it.
    /// </summary>
    private Player inputHandler;

    /// <summary>
    /// Visible height of the scroll view, measured in OnEnable; Refresh only grows the content when
    /// rows reach past this height.
    /// </summary>
    private float baseHeight = 0;


    /// <summary>
    /// Downward offset of the first row in the overview and island lists; the action and day lists
    /// start their rows from -110 instead.
    /// </summary>
    private const float MENU_START = -40f;

    /// <summary>
    /// Set true when a point is appended at the end, and false when inserting before a point or
    /// editing an existing one.
    /// </summary>
    private bool continuous = false;

    /// <summary>
    /// Kept across Show calls unless Show is asked to reset, so the menu reopens in the step it was
    /// left in.
    /// </summary>
    private MenuMode currentMenuMode = MenuMode.Index;
    public CaravanMenu()
    {
        
    }

    /// <summary>
    /// The check on a value below 1 means only the first enable measures the height; later enables
    /// keep that value.
    /// </summary>
    private void OnEnable() {
        if (baseHeight < 1) {
            baseHeight = (scrollableRect.transform as RectTransform).rect.height;
        }
    }

    /// <summary>
    /// Activates the object, opens the gamepad menu and rebuilds. With reset false the previous
    /// mode is kept, so a step in progress, such as island selection, is rebuilt rather than
    /// dropped.
    /// </summary>
    public void Show(ShipData _caravanShip, Util.VoidCallback _onCloseCallback, MapWindow _w, bool reset) {
        gameObject.SetActive(true);
        if (inputHandler == null) {
            inputHandler = ReInput.players.GetPlayer(0);
        }

        if (reset) {
            currentMenuMode = MenuMode.Index;
        }
        MenuManager.AttemptOpen(menu, true);
        this.caravanShip = _caravanShip;
        // An empty ShipRoute is created on first use so the builders and click handlers can read
        // routePoints directly.
        if(caravanShip.activeCaravanRoute == null)
        {
            caravanShip.activeCaravanRoute = new ShipRoute();
        }
            this.onCloseCallback = _onCloseCallback;
        this.mapWindow = _w;
        Refresh();
    }

    /// <summary>
    /// Only closes the gamepad menu and runs the stored callback; the GameObject itself is left
    /// active here.
    /// </summary>
    public void Close() {
        MenuManager.AttemptClose(menu);
        if (onCloseCallback != null) {
            Debug.Log("On close callback");
            onCloseCallback();
        }

    }

    /// <summary>
    /// Cap on route length; additions compare with &lt; before adding, so a route built through
    /// this menu holds at most 15 points.
    /// </summary>
    private const int MAX_ROUTE_POINTS = 15;

    /// <summary>
    /// Tears down and rebuilds the whole list for currentMenuMode, then resizes the scroll content.
    /// Every mode switch and every route change goes through here, so no row object survives from
    /// one build to the next.
    /// </summary>
    public void Refresh() {

        // Finishing running tweens, with their callbacks, before pooling keeps animations from
        // acting on objects after they are returned or reused.
        DOTween.Complete(gameObject, true);

        // Walks the children backwards because SetParent(null) removes each child from
        // contentTransform and shifts the later indices.
        for (int i = contentTransform.childCount - 1; i >= 0; i--)
        {
            Transform subChild = contentTransform.GetChild(i);
            DOTween.Complete(subChild, true);
            foreach(Graphic g in subChild.GetComponentsInChildren<Graphic>(true))
            {
                g.DOComplete(true);
            }

            // Every child except the selector is detached before it is returned, so pooled objects
            // carry no parent from this list.
            if (subChild.gameObject != selector)
            {
                subChild.SetParent(null);
                ColdwildPoolManager.Return(subChild.gameObject);
            }
        }

        // Clears the old gamepad rows so the builder below can number its rows from 0 again.
        menu.ClearButtons();
        menu.RefreshIndicator();

        switch (currentMenuMode)
        {
            case MenuMode.Index: InitCommandMenu(); break;
            case MenuMode.IslandSelect: InitIslandSelectMenu(); break;
            case MenuMode.ActionSelect: InitActionSelectMenu(); break;
            case MenuMode.DaySelect: InitDaySelectionMenu(); break;
        }

        // Bottom edge of the last row added: rows sit at negative anchored y, so the absolute y
        // plus the row height gives its distance from the top. Example: a close button at -470
        // with height 50 gives 520; with baseHeight 400, sizeDelta.y becomes 120. If the rows fit,
        // sizeDelta keeps the value an earlier Refresh set.
        float lastHeigtht = Mathf.Abs((contentTransform.GetChild(contentTransform.childCount-1).transform as RectTransform).anchoredPosition.y)
            + (contentTransform.GetChild(contentTransform.childCount-1).transform as RectTransform).sizeDelta.y;

        if (lastHeigtht > baseHeight) {
            contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, lastHeigtht - baseHeight);
        }
        // Jumps to the top after each rebuild, since the old scroll offset no longer matches the
        // new rows.
        scrollableRect.normalizedPosition = new Vector2(0, 1);

        // Later siblings draw over earlier ones in Unity UI, so the indicator is moved after the
        // new rows to stay visible above them.
        menu.selectionIndicator.SetAsLastSibling();

    }

    /// <summary>
    /// Only moves the selection indicator so that it follows the buttons after the list scrolls.
    /// </summary>
    public void OnScroll(float delta) {

        menu.RefreshIndicator();
    }

    /// <summary>
    /// Starts the append flow: currentActionIndex is set to the route length, so the point later
    /// inserted by the chosen action lands at the end. Example: with 3 points the new one is
    /// inserted at index 3; with 15 points a toast is shown and the overview is rebuilt instead.
    /// </summary>
    public void AddNewActionAtTheEnd() {
        continuous = true;
        if(caravanShip.activeCaravanRoute == null)
        {
            caravanShip.activeCaravanRoute = new ShipRoute();
        }

        if(caravanShip.activeCaravanRoute.routePoints.Count < MAX_ROUTE_POINTS)
        {
            currentActionIndex = caravanShip.activeCaravanRoute.routePoints.Count;
            SwitchToIslandSelect();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("max_amount_of_actions_reached"), false);
            SwitchToIndex();
        }
        

    }

    /// <summary>
    /// Opens a view of the ship's main container at a fixed screen position, titled with the
    /// translated ship-storage text.
    /// </summary>
    public void ShowInventory()
    {
        containerControls.ViewSingleStorage(caravanShip.mainShipContainer, new Vector3(625f, -200f),
            TranslationHandler.Translate("ship_storage_alternative"), null);
    }

    /// <summary>
    /// Closes the gamepad menu before rebuilding, because the island step adds no gamepad rows; its
    /// choices come from the map, the on-screen buttons or the hotkeys in Update.
    /// </summary>
    public void SwitchToIslandSelect() {
        MenuManager.AttemptClose(menu);
        ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("select_action_location"), true);
        currentMenuMode = MenuMode.IslandSelect;
        this.Refresh();
    }

    /// <summary>
    /// Shared return path: it is passed as the finish callback to every exchange window and is
    /// called after each simple action, always landing on the overview.
    /// </summary>
    public void ContinuePlottingRoute() {
        SwitchToIndex();
    }

    public void SwitchToIndex() {
        this.currentMenuMode = MenuMode.Index;
        this.Refresh();
    }

    public void SwitchToDayChoice()
    {
        currentMenuMode = MenuMode.DaySelect;
        Refresh();
    }

    /// <summary>
    /// Index into the current map's island list. SetActiveIsland sets it, and the action closures
    /// read it when they create or open a point. If SetActiveIsland turns an island down, it keeps
    /// its previous value.
    /// </summary>
    public int currentIslandChoice;

    /// <summary>
    /// Accepts an island only if it offers at least one action; then it locks the map and shows
    /// that island's action list. Otherwise only a toast appears and the mode stays as it was.
    /// </summary>
    public void SetActiveIsland(int idx) {

        if (Profile.getInstance().activeSession.currentMap.islands[idx].getPossibleActions().Count > 0) {
            this.currentMenuMode = MenuMode.ActionSelect;
            currentIslandChoice = idx;
            mapWindow.SetMapMode(MapWindow.MapMode.Locked);
            Refresh();
        } else {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("no_actions_available_at_chosen_island"), false);
        }
    }

    /// <summary>
    /// Hides by deactivating and by scaling to zero, and ShowSelector undoes both; only the island
    /// step calls this.
    /// </summary>
    private void HideSelector() {
        selector.gameObject.SetActive(false);
        selector.transform.localScale = Vector3.zero;
    }

    private void ShowSelector() {
        selector.gameObject.SetActive(true);
        selector.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Builds the island-choice prompt: a note, a price-comparer button, a quick-nav button and a
    /// back button. None of these are added to the gamepad menu. The method then puts the map into
    /// its island-choice mode.
    /// </summary>
    private void InitIslandSelectMenu() {
        int idx = 0;

        HideSelector();

        GameObject noteObj = ColdwildPoolManager.CreateAndRescale(caravanNoteTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text noteText = noteObj.GetComponentInChildren<TextMeshProUGUI>();
        noteText.text = TranslationHandler.Translate("select_island_route_point");

        noteObj.transform.SetParent(contentTransform);
        noteObj.transform.localScale = Vector3.one;
        (noteObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - idx * LINE_H / 2);

        // idx advances twice per button, and the first two buttons step by half of LINE_H plus 15.
        // The note sits at -40, the price button at -40 - (2*25 + 15) = -105 and the quick-nav
        // button at -155. The back button uses the full LINE_H: -40 - (5*50 + 15) = -305.
        GameObject selectViaPriceObj = ColdwildPoolManager.CreateAndRescale(newObjectiveButtonTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text selectViaPriceText = selectViaPriceObj.GetComponentInChildren<TextMeshProUGUI>();
        selectViaPriceText.text = TranslationHandler.Translate("caravan_select_via_price_panel");
        idx++;
        Button.ButtonClickedEvent clickEventPrices = new Button.ButtonClickedEvent();
        clickEventPrices.AddListener(
            delegate ()
            {
                // Same action as the new-caravan hotkey that Update handles in this mode; it
                // compares prices from the selected caravan's map position.
                priceComparer.Show(mapWindow.selectedCaravan.mapPosition, mapWindow);
            }
        );
        idx++;

        selectViaPriceObj.GetComponent<Button>().onClick = clickEventPrices;
        selectViaPriceObj.transform.SetParent(contentTransform);
        selectViaPriceObj.transform.localScale = Vector3.one;
        (selectViaPriceObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - ((idx * LINE_H / 2) + 15));


        GameObject navMenuObj = ColdwildPoolManager.CreateAndRescale(navMenuButtonTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text navMenuText = navMenuObj.GetComponentInChildren<TextMeshProUGUI>();
        navMenuText.text = TranslationHandler.Translate("caravan_select_via_quicknav_panel");
        idx++;
        Button.ButtonClickedEvent clickEventNavMenu = new Button.ButtonClickedEvent();
        clickEventNavMenu.AddListener(
            delegate ()
            {
                // The menu is hidden rather than closed, so currentMenuMode stays IslandSelect for
                // the next Show.
                this.gameObject.SetActive(false);
                mapWindow.ShowQuickNavMenu();
            }
        );
        idx++;

        navMenuObj.GetComponent<Button>().onClick = clickEventNavMenu;
        navMenuObj.transform.SetParent(contentTransform);
        navMenuObj.transform.localScale = Vector3.one;
        (navMenuObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - ((idx * LINE_H / 2) + 15));

        GameObject backObj = ColdwildPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text backText = backObj.GetComponentInChildren<TextMeshProUGUI>();
        backText.text = TranslationHandler.Translate("button_close");

        Button.ButtonClickedEvent clickEventBack = new Button.ButtonClickedEvent();
        clickEventBack.AddListener(
            delegate () {
                SwitchToIndex();
            }
        );

        idx++;
        backObj.GetComponent<Button>().onClick = clickEventBack;
        backObj.transform.SetParent(contentTransform);
        backObj.transform.localScale = Vector3.one;
        (backObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - ((idx * LINE_H) + 15));

        // The overview and the action step set their own map modes: CaravanOverview in
        // InitCommandMenu and Locked in SetActiveIsland.
        mapWindow.SetMapMode(MapWindow.MapMode.CaravanIslandChoice);
        
    }

    /// <summary>
    /// Callback handed to each point row. When the last point is removed, the route's
    /// currentPointTarget is reset to 0 so it does not refer past an empty list.
    /// </summary>
    private void DeleteAction(int idx) {
        caravanShip.activeCaravanRoute.routePoints.RemoveAt(idx);
        if (caravanShip.activeCaravanRoute.routePoints.Count < 1) {
            caravanShip.activeCaravanRoute.currentPointTarget = 0;
        }
        mapWindow.UpdateCaravanInfo(true);
        Refresh();
    }

    /// <summary>
    /// Callback handed to each point row. Inserting at idx moves the existing point there to idx+1,
    /// so the new one comes before it. Example: with points A, B, C and idx 1, the new point
    /// becomes the second, ahead of B. At the cap only a toast is shown.
    /// </summary>
    private void InsertBeforeAction(int idx) {
        if(caravanShip.activeCaravanRoute.routePoints.Count < MAX_ROUTE_POINTS)
        {
            continuous = false;
            currentActionIndex = idx;
            SwitchToIslandSelect();
            Refresh();
        }
        else
        {
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("max_amount_of_actions_reached"), false);
        }
        

    }

    /// <summary>
    /// Callback run when a point row is selected; the bounds check skips an index that is no longer
    /// in the route.
    /// </summary>
    private void SelectedAction(int idx)
    {
        if(idx < caravanShip.activeCaravanRoute.routePoints.Count)
        mapWindow.MarkIsland(caravanShip.activeCaravanRoute.routePoints[idx].targetIslandId);
        
    }

    /// <summary>
    /// Builds the route overview: one three-button row per route point, then the repeat or restart
    /// controls, then new action, inventory and close. The rows get consecutive indices in that
    /// order, which is the gamepad navigation order.
    /// </summary>
    private void InitCommandMenu()
    {
        ShowSelector();
        int idx = 0;
        // Reopens the gamepad menu, which SwitchToIslandSelect closed on the way into the island
        // step.
        MenuManager.AttemptOpen(menu, true);
        menu.TurnOn(true);

        GameSession session = Profile.getInstance().activeSession;

        float lastY = 0f;
        if (caravanShip.activeCaravanRoute != null) {
            for (int i = 0; i < caravanShip.activeCaravanRoute.routePoints.Count; i++) {

                GameObject actionObj = ColdwildPoolManager.CreateAndRescale(existingActionTemplate, Vector3.zero, Quaternion.identity); ;
                Button.ButtonClickedEvent clickEvent = new Button.ButtonClickedEvent();
                // The handler edits the existing point (createNewAction false) at index i, which
                // each call captures, so every row keeps its own index.
                clickEvent.AddListener(getClickEvent(caravanShip.activeCaravanRoute.routePoints[i].pointType, i, false));

                actionObj.GetComponentInChildren<Button>().onClick = clickEvent;

                CaravanActionButton textBox = actionObj.GetComponentInChildren<CaravanActionButton>();
                // The label is the action name with the island name on a second line; the short
                // name, the description and the delete, insert-before and selected callbacks go to
                // the row as well.
                textBox.Init(
                    getActionName(caravanShip.activeCaravanRoute.routePoints[i].pointType, false) + "\n (" + session.currentMap.islands[caravanShip.activeCaravanRoute.routePoints[i].targetIslandId].name + ")",
                    getActionName(caravanShip.activeCaravanRoute.routePoints[i].pointType, false), getActionName(caravanShip.activeCaravanRoute.routePoints[i].pointType, true)
                    , i, DeleteAction, InsertBeforeAction, SelectedAction);
                
                // The point button and its add and remove buttons share row idx, giving three
                // columns in one gamepad row.
                menu.Add(actionObj.GetComponentInChildren<Button>(), idx);
                menu.Add(textBox.addButton, idx);
                menu.Add(textBox.removeButton, idx);
                actionObj.transform.SetParent(contentTransform);
                actionObj.transform.localScale = Vector3.one;
                // lastY tracks the top offset of the last point row; point rows are 90 apart and
                // shifted 108 to the right. Example: point 0 at -40 and point 1 at -130 leave
                // lastY = 90.
                lastY = (idx * EXISTING_POINT_LINE_H);
                (actionObj.transform as RectTransform).anchoredPosition = new Vector2(108f, MENU_START - idx * EXISTING_POINT_LINE_H);
                idx++;
            }

            // Only one repeat button is shown, and its label reflects the current state; clicking
            // it flips the flag and rebuilds.
            if (caravanShip.activeCaravanRoute.repeating)
            {

                Button.ButtonClickedEvent clickEventRepeatOn = new Button.ButtonClickedEvent();
                clickEventRepeatOn.AddListener(
                    delegate ()
                    {
                        caravanShip.activeCaravanRoute.repeating = false;
                        Refresh();
                    }
                );
                // Placed one line plus one point row below the last point: with lastY 90 it sits
                // at -40 - 230 = -270.
                menu.Add(CreateBasicActionButton(TranslationHandler.Translate("repeat_on"), clickEventRepeatOn, lastY + LINE_H + EXISTING_POINT_LINE_H).GetComponent<Button>(), idx); //this order is a bit iffy
                idx++;
                lastY = lastY + LINE_H + EXISTING_POINT_LINE_H;
            }
            else if(caravanShip.activeCaravanRoute.routePoints.Count > 0)
            {
                // A target at or past the last point on a non-repeating route gets a restart
                // button. It sets the target to 0, updates the caravan info and closes the menu.
                if (caravanShip.activeCaravanRoute.currentPointTarget >= caravanShip.activeCaravanRoute.routePoints.Count)
                {
                    Button.ButtonClickedEvent clickEventRestartRoute = new Button.ButtonClickedEvent();
                    clickEventRestartRoute.AddListener(
                        delegate ()
                        {
                            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("route_restarted"), true);
                            caravanShip.activeCaravanRoute.currentPointTarget = 0;
                            mapWindow.UpdateCaravanInfo(true);
                            Close();
                        }
                    );
                    menu.Add(CreateBasicActionButton(TranslationHandler.Translate("restart_route"), clickEventRestartRoute, lastY + LINE_H + EXISTING_POINT_LINE_H).GetComponent<Button>(), idx); //this order is a bit iffy
                    idx++;
                }

                // Turning repeat on also pulls an out-of-range target back to 0, so the route
                // resumes from its first point.
                Button.ButtonClickedEvent clickEventRepeatOn = new Button.ButtonClickedEvent();
                clickEventRepeatOn.AddListener(
                    delegate ()
                    {
                        caravanShip.activeCaravanRoute.repeating = true;
                        if (caravanShip.activeCaravanRoute.currentPointTarget >= caravanShip.activeCaravanRoute.routePoints.Count)
                        {
                            caravanShip.activeCaravanRoute.currentPointTarget = 0;
                        }
                        Refresh();
                    }
                );
                // Always placed 190 below lastY, one line below the restart slot, whether or not
                // the restart button exists. Example: lastY 90 puts restart at -270 and this
                // button at -320, then lastY becomes 280.
                menu.Add(CreateBasicActionButton(TranslationHandler.Translate("repeat_off"), clickEventRepeatOn, lastY + 2 * LINE_H + EXISTING_POINT_LINE_H).GetComponent<Button>(), idx); //this order is a bit iffy
                idx++;
                lastY = lastY + 2 * LINE_H + EXISTING_POINT_LINE_H;
            }
        }





        // The three closing buttons sit one, two and three lines below lastY; with lastY 280 they
        // land at -370, -420 and -470.
        GameObject newActionObj = ColdwildPoolManager.CreateAndRescale(newObjectiveButtonTemplate, Vector3.zero, Quaternion.identity); ;
        Button.ButtonClickedEvent newActionEvent = new Button.ButtonClickedEvent();
        newActionEvent.AddListener(
            delegate () {
                AddNewActionAtTheEnd();
            }
        );
        newActionObj.GetComponent<Button>().onClick = newActionEvent;
        TMP_Text newActionButtonText = newActionObj.GetComponentInChildren<TextMeshProUGUI>();
        newActionButtonText.text = TranslationHandler.Translate("caravan_route_new");
        newActionObj.transform.SetParent(contentTransform);
        newActionObj.transform.localScale = Vector3.one;
        (newActionObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - lastY - LINE_H);


        GameObject slightlyLessSillyActionObj = ColdwildPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity); ;
        Button.ButtonClickedEvent viewInventoryEvent = new Button.ButtonClickedEvent();
        viewInventoryEvent.AddListener(
            delegate () {
                ShowInventory();
            }
        );
        slightlyLessSillyActionObj.GetComponent<Button>().onClick = viewInventoryEvent;
        TMP_Text viewInvText = slightlyLessSillyActionObj.GetComponentInChildren<TextMeshProUGUI>();
        viewInvText.text = TranslationHandler.Translate("ship_storage_alternative");
        slightlyLessSillyActionObj.transform.SetParent(contentTransform);
        slightlyLessSillyActionObj.transform.localScale = Vector3.one;
        (slightlyLessSillyActionObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - lastY - 2 * LINE_H);

        GameObject sillyActionObj = ColdwildPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text actionButtonText = sillyActionObj.GetComponentInChildren<TextMeshProUGUI>();
        actionButtonText.text = TranslationHandler.Translate("button_close");

        Button.ButtonClickedEvent clickEvent2 = new Button.ButtonClickedEvent();
        clickEvent2.AddListener(
            delegate () {
                Close();
            }
        );
        // idx is advanced first, and the three buttons are added at idx-2, idx-1 and idx, so they
        // follow right after the last point or repeat row. Example: 2 points plus restart and
        // repeat use rows 0 to 3; idx goes from 4 to 6, and the buttons take rows 4, 5 and 6.
        idx += 2;
        sillyActionObj.GetComponent<Button>().onClick = clickEvent2;
        sillyActionObj.transform.SetParent(contentTransform);
        sillyActionObj.transform.localScale = Vector3.one;
        (sillyActionObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - lastY - 3 * LINE_H);

        menu.Add(newActionObj.GetComponent<Button>(), idx - 2);
        menu.Add(slightlyLessSillyActionObj.GetComponent<Button>(), idx - 1);
        menu.Add(sillyActionObj.GetComponent<Button>(), idx);

        mapWindow.SetMapMode(MapWindow.MapMode.CaravanOverview);
    }

    /// <summary>
    /// Row spacing: LINE_H for ordinary buttons, EXISTING_POINT_LINE_H for the taller point rows.
    /// </summary>
    private const float LINE_H = 50f;
    private const float EXISTING_POINT_LINE_H = 90f;

    /// <summary>
    /// Maps a point type to a translation key and returns the translated text. With desc true the
    /// key gets "_desc" appended, so BUY gives "action_buy_desc".
    /// </summary>
    private string getActionName(ShipRoute.PointType pointType, bool desc = false) {

        string desc_s = "";
        if (desc) {
            desc_s = "_desc";
        }

        string actionName = "";

        switch (pointType)
        {
            case ShipRoute.PointType.LOAD:
                actionName = "action_load";
                break;
            case ShipRoute.PointType.UNLOAD:
                actionName = "action_unload";
                break;
            case ShipRoute.PointType.SELL:
                actionName = "action_sell";
                break;
            case ShipRoute.PointType.BUY:
                actionName = "action_buy";
                break;
            case ShipRoute.PointType.WAIT:
                actionName = "action_wait";
                break;
            case ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE:
                actionName = "action_deliver_inn_supplies";
                break;
            case ShipRoute.PointType.BAZAAR_SELL:
                actionName = "action_bazaar_sell";
                break;
            case ShipRoute.PointType.UNLOAD_WHEAT:
                actionName = "deliver_wheat";
                break;
            case ShipRoute.PointType.TAKE_WATER:
                actionName = "take_water";
                break;
            case ShipRoute.PointType.DELIVER_WATER:
                actionName = "store_water";
                break;
            case ShipRoute.PointType.BUY_UP_TO:
                actionName = "action_buy_up_to";
                break;
            case ShipRoute.PointType.LOAD_WAIT_FOR_X:
                actionName = "action_load_wait_for_x";
                break;
            case ShipRoute.PointType.SELL_DONT_WAIT:
                actionName = "action_sell_dont_wait";
                break;
            case ShipRoute.PointType.UNLOAD_SPECIFIC:
                actionName = "action_unload_specific";
                break;
        }

        return TranslationHandler.Translate(actionName + desc_s);
    }

    /// <summary>
    /// The third argument is the downward offset from MENU_START, not a row index; callers add the
    /// spacing themselves and must still add the returned button to the gamepad menu.
    /// </summary>
    private GameObject CreateBasicActionButton(string text, Button.ButtonClickedEvent clickEvent, float lastY) {
        GameObject sillyActionObj = ColdwildPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity); ;
        sillyActionObj.GetComponent<Button>().onClick = clickEvent;
        sillyActionObj.transform.SetParent(contentTransform);
        TMP_Text actionButtonText = sillyActionObj.GetComponentInChildren<TextMeshProUGUI>();
        actionButtonText.text = text;
        sillyActionObj.transform.localScale = Vector3.one;
        (sillyActionObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - lastY);
        return sillyActionObj;
    }

    /// <summary>
    /// Lists the actions the chosen island offers; each click creates a new point at
    /// currentActionIndex for currentIslandChoice.
    /// </summary>
    private void InitActionSelectMenu() {

        ShowSelector();
        int idx = 0;
        // Opened here as well, since the island step had closed the gamepad menu.
        MenuManager.AttemptOpen(menu, true);
        menu.TurnOn(true);

        GameObject noteObj = ColdwildPoolManager.CreateAndRescale(caravanNoteTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text noteText = noteObj.GetComponentInChildren<TextMeshProUGUI>();
        noteText.text = TranslationHandler.Translate("select_action");

        noteObj.transform.SetParent(contentTransform);
        noteObj.transform.localScale = Vector3.one;
        (noteObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - idx * LINE_H);


        // Read from currentIslandChoice, which SetActiveIsland has just set; SetActiveIsland only
        // switches to this mode when this list is non-empty.
        List<ShipRoute.PointType> actions = Profile.getInstance().activeSession.currentMap.islands[this.currentIslandChoice].getPossibleActions();

        idx++;

        for (int i = 0; i < actions.Count; i++) {

            GameObject actionObj = ColdwildPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity); ;
            Button.ButtonClickedEvent clickEvent = new Button.ButtonClickedEvent();
            // currentActionIndex is read now, while the row is built, so the closure keeps this
            // insertion index even if the field changes later.
            clickEvent.AddListener(getClickEvent(actions[i], currentActionIndex, true));

            actionObj.GetComponent<Button>().onClick = clickEvent;
            TMP_Text actionText = actionObj.GetComponentInChildren<TextMeshProUGUI>();


            actionText.text = TranslationHandler.Translate(getActionName(actions[i], false));
            
            actionObj.transform.SetParent(contentTransform);

            actionObj.GetComponent<CaravanHintButton>().Init(getActionName(actions[i], false), getActionName(actions[i], true));
            // Action rows start at -110, with idx counting from 1 and gamepad row idx-1. Example:
            // three actions sit at -160, -210 and -260 on rows 0 to 2.
            actionObj.transform.localScale = Vector3.one;
            (actionObj.transform as RectTransform).anchoredPosition = new Vector2(0f, -110f - idx * LINE_H);
            menu.Add(actionObj.GetComponent<Button>(), idx - 1);
            idx++;
            
        }

        GameObject sillyActionObj = ColdwildPoolManager.CreateAndRescale(actionButtonTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text actionButtonText = sillyActionObj.GetComponentInChildren<TextMeshProUGUI>();
        actionButtonText.text = TranslationHandler.Translate("button_close");

        Button.ButtonClickedEvent clickEvent2 = new Button.ButtonClickedEvent();

        clickEvent2 = new Button.ButtonClickedEvent();
        clickEvent2.AddListener(
            delegate () {
                SwitchToIndex();
            }
        );
        // The extra idx step leaves an empty line above the back button on screen, while idx-2
        // gives it the row right after the last action. With three actions it sits at -360 on row
        // 3.
        idx++;
        sillyActionObj.GetComponent<Button>().onClick = clickEvent2;
        sillyActionObj.transform.SetParent(contentTransform);
        sillyActionObj.transform.localScale = Vector3.one;
        (sillyActionObj.transform as RectTransform).anchoredPosition = new Vector2(0f, -110f - idx * LINE_H);

        menu.Add(sillyActionObj.GetComponent<Button>(), idx - 2);

    }

    /// <summary>
    /// Builds five day buttons for a wait point; the chosen day is written to the route point at
    /// currentActionIndex.
    /// </summary>
    private void InitDaySelectionMenu()
    {
        ShowSelector();
        int idx = 0;
        MenuManager.AttemptOpen(menu, true);
        menu.TurnOn(true);

        GameObject noteObj = ColdwildPoolManager.CreateAndRescale(caravanNoteTemplate, Vector3.zero, Quaternion.identity); ;
        TMP_Text noteText = noteObj.GetComponentInChildren<TextMeshProUGUI>();
        noteText.text = TranslationHandler.Translate("select_day_until_wait");

        noteObj.transform.SetParent(contentTransform);
        noteObj.transform.localScale = Vector3.one;
        (noteObj.transform as RectTransform).anchoredPosition = new Vector2(0f, MENU_START - idx * LINE_H);

        GameSession session = Profile.getInstance().activeSession;
        idx++;


        // Fixed at five days; UILookup's daySprites and the "day_0" to "day_4" keys are read by
        // this same index.
        for (int i = 0; i < 5; i++)
        {


            GameObject actionObj = ColdwildPoolManager.CreateAndRescale(dayButtonTemplate, Vector3.zero, Quaternion.identity); ;
            // The day icon goes on the second Image found under the prefab.
            Image actionImage = actionObj.GetComponentsInChildren<Image>()[1];
            actionImage.sprite = UILookup.instance.daySprites[i];

            // A copy of the loop variable, so each closure keeps its own day instead of sharing
            // the single for-loop variable.
            int day = i;

            Button.ButtonClickedEvent clickEvent = new Button.ButtonClickedEvent();
            clickEvent.AddListener(
                delegate ()
                {
                    // The cast expects the point at currentActionIndex to be a WaitPoint; the WAIT
                    // handler sets that index just before switching to this mode.
                    Debug.Log("Current action index?" + currentActionIndex);
                    ((ShipRoute.WaitPoint)caravanShip.activeCaravanRoute.routePoints[currentActionIndex]).waitDay = day;
                    ContinuePlottingRoute();
                }
            );
            actionObj.GetComponent<Button>().onClick = clickEvent;
            TMP_Text actionButtonText = actionObj.GetComponentInChildren<TextMeshProUGUI>();
            actionButtonText.text = TranslationHandler.Translate("day_" + i);
            actionObj.transform.SetParent(contentTransform);
            // Day rows fall from -160 to -360 and use gamepad rows 0 to 4.
            actionObj.transform.localScale = Vector3.one;
            (actionObj.transform as RectTransform).anchoredPosition = new Vector2(0f, -110f - idx * LINE_H);
            menu.Add(actionObj.GetComponent<Button>(), i);
            idx++;
        }
    }

    /// <summary>
    /// Set by Show; used to change map modes, mark islands, update the caravan info and open quick
    /// navigation.
    /// </summary>
    private MapWindow mapWindow;

    /// <summary>
    /// Insertion index for the next new point and the index of the wait point during day selection;
    /// AddNewActionAtTheEnd, InsertBeforeAction and the WAIT handler set it.
    /// </summary>
    private int currentActionIndex = 0;
    /// <summary>
    /// Builds the click handler for one action type. With createNewAction true it inserts a new
    /// point for currentIslandChoice at aidx; otherwise it opens the existing point at aidx. Types
    /// with settings first call SetActiveIsland with that point's island so currentIslandChoice
    /// matches, then open an exchange or the day list that returns through ContinuePlottingRoute.
    /// The session is fetched once here and captured by every closure.
    /// </summary>
    private UnityEngine.Events.UnityAction getClickEvent(ShipRoute.PointType actionType, int aidx, bool createNewAction) {
        GameSession session = Profile.getInstance().activeSession;
        // Local copy captured by the returned closures.
        int actionIndex = aidx;
        switch (actionType) {
            case ShipRoute.PointType.LOAD:
                return delegate () {

                    if (!createNewAction) {
                        SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }

                    // Items already assigned to this point are taken off a copy of the island's
                    // storage, so the exchange offers only what remains. Example: 30 of an item in
                    // storage with 10 already set to load leaves 20 offered.
                    StorageTileStruct storage = session.currentMap.islands[currentIslandChoice].GetFirstTileWithType("coldwild_storage") as StorageTileStruct;

                    ResourceContainer islandStorageCopy = new ResourceContainer(storage.inventory.storageCapacity);
                    ResourceContainer constructionTransferStorage;

                    // A new point is in the route before the exchange opens, and the exchange is
                    // handed that point's container.
                    if (createNewAction) {
                        constructionTransferStorage = new ResourceContainer(caravanShip.mainShipContainer.storageCapacity);
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.LOAD, constructionTransferStorage));
                    }
                    else {
                        // Editing reuses the container stored on the point rather than a fresh
                        // one.
                        continuous = false;
                        constructionTransferStorage = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }

                    storage.inventory.CopyItemsTo(islandStorageCopy);

                    for (int i = 0; i < constructionTransferStorage.currentItems.Count; i++) {


                        if (constructionTransferStorage.currentItems[i] != null) {
                            islandStorageCopy.RemoveItem(constructionTransferStorage.currentItems[i].key, constructionTransferStorage.currentItems[i].amount, false);
                        }
                    }

                    mapWindow.UpdateCaravanInfo(true);

                    containerControls.OpenStorageExchange(constructionTransferStorage, new Vector3(260f, -200f), new Vector3(636f, -200f), islandStorageCopy, ContinuePlottingRoute);
                };

            case ShipRoute.PointType.UNLOAD:
                return delegate () {
                    // Simple actions need no settings: the point is inserted and the overview
                    // rebuilt at once; clicking an existing one only clears continuous.
                    if (createNewAction) {

                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.UNLOAD));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else {
                        continuous = false;
                    }
                };

            case ShipRoute.PointType.SELL:
            case ShipRoute.PointType.SELL_DONT_WAIT:
                return delegate () {
                    if (!createNewAction) {
                        SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    // The island's trade post; its tradeable items decide what can be ordered.
                    TradePostTileStruct tPost = session.currentMap.islands[currentIslandChoice].GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct;
                    ResourceContainer carriedItems = new ResourceContainer(tPost.tradeableItems.Length);

                    ResourceContainer constructionTransferStorage;
                    if (createNewAction)
                    {
                        constructionTransferStorage = new ResourceContainer(tPost.tradeableItems.Length);
                        // actionType is stored as given, so SELL and SELL_DONT_WAIT share this
                        // handler but keep their own type.
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, actionType, constructionTransferStorage));
                    }
                    else
                    {
                        continuous = false;
                        constructionTransferStorage = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }



                    // Items not yet in this order are offered as one unit each, and items already
                    // ordered are left out. Example: 5 tradeable items with 2 already ordered
                    // leaves 3 offered.
                    for (int i = 0; i < tPost.tradeableItems.Length; i++) {
                        if (constructionTransferStorage.CountAmount(tPost.tradeableItems[i].key) < 1) {
                            carriedItems.Add(tPost.tradeableItems[i].key, 1, 1);
                        }
                    }

                    mapWindow.UpdateCaravanInfo(true);
                    
                    containerControls.OpenCaravanExchange(carriedItems, constructionTransferStorage, new Vector3(260f, -200f), new Vector3(636f, -200f), "sell_order", tPost, ContinuePlottingRoute);
                };

            case ShipRoute.PointType.BUY:
                return delegate () {
                    if(!createNewAction)
                    {
                        SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    TradePostTileStruct tPost = session.currentMap.islands[currentIslandChoice].GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct;
                    ResourceContainer carriedItems = new ResourceContainer(tPost.tradeableItems.Length);

                    ResourceContainer constructionTransferStorage;
                    if (createNewAction)
                    {
                        constructionTransferStorage = new ResourceContainer(tPost.tradeableItems.Length);
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.BUY, constructionTransferStorage));
                    }
                    else
                    {
                        continuous = false;
                        constructionTransferStorage = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }
                    // Same offer rule as selling, opened as a purchase order.
                    for (int i = 0; i < tPost.tradeableItems.Length; i++) {
                        if (constructionTransferStorage.CountAmount(tPost.tradeableItems[i].key) < 1) {
                            carriedItems.Add(tPost.tradeableItems[i].key, 1, 1);
                        }
                    }

                    mapWindow.UpdateCaravanInfo(true);
                    containerControls.OpenCaravanExchange(carriedItems, constructionTransferStorage, new Vector3(260f, -200f), new Vector3(636f, -200f), "purchase_order", tPost, ContinuePlottingRoute);
                };

            case ShipRoute.PointType.WAIT:
                return delegate () {

                    // A new wait point starts at day 0, which the day list then overwrites.
                    if (createNewAction)
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.WaitPoint(currentIslandChoice, 0));
                    else {
                        continuous = false;
                        SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }

                    // Stored so the day-list handlers know which point to update. When editing,
                    // SetActiveIsland has just built the action list, which SwitchToDayChoice then
                    // replaces.
                    currentActionIndex = actionIndex;
                    mapWindow.UpdateCaravanInfo(true);
                    SwitchToDayChoice();
                };

            case ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE:
                return delegate () {
                    if (createNewAction) {

                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.UNLOAD_BREAD_AND_JUICE));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else {
                        continuous = false;
                    }
                };

            case ShipRoute.PointType.BAZAAR_SELL:
                return delegate () {
                    if (createNewAction) {

                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.BAZAAR_SELL));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else {
                        continuous = false;
                    }
                };


            case ShipRoute.PointType.UNLOAD_WHEAT:
                return delegate () {
                    if (createNewAction) {

                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.UNLOAD_WHEAT));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else {
                        continuous = false;
                    }
                };

            case ShipRoute.PointType.TAKE_WATER:
                return delegate () {
                    if (createNewAction) {

                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.TAKE_WATER));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else {
                        continuous = false;
                    }
                };

            case ShipRoute.PointType.DELIVER_WATER:
                return delegate () {
                    if (createNewAction) {

                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.RoutePoint(currentIslandChoice, ShipRoute.PointType.DELIVER_WATER));
                        mapWindow.UpdateCaravanInfo(true);
                        ContinuePlottingRoute();
                    }
                    else {
                        continuous = false;
                    }
                };

            case ShipRoute.PointType.BUY_UP_TO:
                return delegate () {
                    if (!createNewAction) {
                        SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    TradePostTileStruct tPost = session.currentMap.islands[currentIslandChoice].GetFirstTileWithType("coldwild_tradepost") as TradePostTileStruct;


                    ResourceContainer carriedItems = new ResourceContainer(tPost.tradeableItems.Length);

                    ResourceContainer constructionTransferStorage;
                    if (createNewAction) {
                        constructionTransferStorage = new ResourceContainer(tPost.tradeableItems.Length);
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.BUY_UP_TO, constructionTransferStorage));
                    }
                    else {
                        continuous = false;
                        constructionTransferStorage = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }
                    for (int i = 0; i < tPost.tradeableItems.Length; i++) {

                        // Unlike BUY, each item not yet ordered is offered at its maximum stack
                        // size rather than one unit.
                        if (constructionTransferStorage.CountAmount(tPost.tradeableItems[i].key) < 1) {

                            int maxAmt = ResourceLoader.GetMaxStackSize(tPost.tradeableItems[i].key);
                            carriedItems.Add(tPost.tradeableItems[i].key, maxAmt, maxAmt);
                        }

                    }

                    mapWindow.UpdateCaravanInfo(true);

                    containerControls.OpenInfiniteMerchantExchange(carriedItems, constructionTransferStorage, new Vector3(260f, -200f), new Vector3(636f, -200f), "purchase_order", "merchant_storage", tPost, ContinuePlottingRoute);

                };

            case ShipRoute.PointType.LOAD_WAIT_FOR_X:
                return delegate () {
                    if (!createNewAction) {
                        SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    // The offer list comes from QuestList.getTradeableItems, each item at its
                    // maximum stack size, whatever the island holds; a new point's container is
                    // sized to the ship's capacity.
                    List<ResourceLoader.Resource> resources = QuestList.getTradeableItems();
                    ResourceContainer allItems = new ResourceContainer(resources.Count);
                    for (int i = 0; i < resources.Count; i++) {

                        int maxAmt = ResourceLoader.GetMaxStackSize(resources[i].resourceName);

                        allItems.Add(resources[i].resourceName, maxAmt, maxAmt);
                    }

                    ResourceContainer constructionTransferStorage;
                    if (createNewAction) {
                        constructionTransferStorage = new ResourceContainer(caravanShip.mainShipContainer.storageCapacity);
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.LOAD_WAIT_FOR_X, constructionTransferStorage));
                    }
                    else {
                        continuous = false;
                        constructionTransferStorage = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }

                    mapWindow.UpdateCaravanInfo(true);
                    containerControls.OpenInfiniteStorageExchange(constructionTransferStorage, allItems, new Vector3(260f, -200f), new Vector3(636f, -200f), "resource_list", "ship_storage", ContinuePlottingRoute);

                };

            case ShipRoute.PointType.UNLOAD_SPECIFIC:
                return delegate () {
                    if (!createNewAction) {
                        SetActiveIsland(caravanShip.activeCaravanRoute.routePoints[actionIndex].targetIslandId);
                    }
                    // Built the same way as LOAD_WAIT_FOR_X; only the exchange's second title key
                    // differs.
                    List<ResourceLoader.Resource> resources = QuestList.getTradeableItems();
                    ResourceContainer allItems = new ResourceContainer(resources.Count);
                    for (int i = 0; i < resources.Count; i++) {

                        int maxAmt = ResourceLoader.GetMaxStackSize(resources[i].resourceName);

                        allItems.Add(resources[i].resourceName, maxAmt, maxAmt);
                    }

                    ResourceContainer constructionTransferStorage;
                    if (createNewAction) {
                        constructionTransferStorage = new ResourceContainer(caravanShip.mainShipContainer.storageCapacity);
                        caravanShip.activeCaravanRoute.routePoints.Insert(actionIndex, new ShipRoute.TradeRoutePoint(currentIslandChoice, ShipRoute.PointType.UNLOAD_SPECIFIC, constructionTransferStorage));
                    }
                    else {
                        continuous = false;
                        constructionTransferStorage = ((ShipRoute.TradeRoutePoint)caravanShip.activeCaravanRoute.routePoints[actionIndex]).resourcesInvolved;
                    }
                    mapWindow.UpdateCaravanInfo(true);
                    containerControls.OpenInfiniteStorageExchange(constructionTransferStorage, allItems, new Vector3(260f, -200f), new Vector3(636f, -200f), "resource_list", "coldwild_storage", ContinuePlottingRoute);

                };

            default:
                return null;

        }

    }

    public void HideHint()
    {
        EffectDirector.activeDirector.HideHint();
    }

    /// <summary>
    /// Hotkeys for the steps. In the overview, the new-caravan button appends a point. In island
    /// select, and only while this is the current menu, the same button opens the price comparer if
    /// a caravan is selected. The X special button hides this menu and opens quick navigation.
    /// </summary>
    private void Update() {
        if (currentMenuMode == MenuMode.Index) {
            if (inputHandler.GetButtonDown(PlayerInputAxes.GetNewCaravanButtonHotkey())) {
                AddNewActionAtTheEnd();
            }
        } else if (currentMenuMode == MenuMode.IslandSelect) {
            if (MenuManager.currentManager.getCurrentMenu() == menu) {
                if (inputHandler.GetButtonDown(PlayerInputAxes.GetNewCaravanButtonHotkey())) {
                    if (mapWindow.selectedCaravan != null) {
                        priceComparer.Show(mapWindow.selectedCaravan.mapPosition, mapWindow);
                    }
                } else if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName())) {
                    gameObject.SetActive(false);
                    mapWindow.ShowQuickNavMenu();
                }
            }
        }

    }

    /// <summary>
    /// Scrolls the content by button press only when the gamepad menu has more than six rows.
    /// </summary>
    public void AdjustElement() {
        if (menu.rows.Length > 6) {
            menu.ScrollwithButtonPress(scrollableRect, contentTransform);
        }
    }

}
