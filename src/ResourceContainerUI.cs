/*
 * Shows a ResourceContainer as a grid of pooled slot buttons inside a gamepad-navigable menu, and
 * passes slot clicks, right-clicks and hovers to delegates supplied by the caller. Init stores the
 * callbacks and builds the grid once through Refresh, which sizes the background, the borders and
 * the slots from the container's capacity. Later changes arrive through the container's
 * onContainerChanged event or any message on RC_UI_CHANNEL. Both go to RefreshSlots, which
 * re-initialises the existing slots without rebuilding them. Slot index and grid cell convert
 * through the shared width w as index = x + w * y, and held triggers scale the amount passed to
 * each callback.
 */
using static ObserverEngine;
using Rewired;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResourceContainerUI : MonoBehaviour, ObserverListener {
    public TextMeshProUGUI header;
    public GameObject resourceSlotPrefab;
    public RectTransform slotContainer;
    public ResourceContainer currentContainer;
    /// <summary>
    /// Holds the slot components in row-major creation order, so the slot for cell (x, y) sits at
    /// index x + w * y; RefreshSlots and GetSlot read it that way.
    /// </summary>
    public List<ResourceSlotUI> activeSlots = new List<ResourceSlotUI>();

    private ResourceLoader assetList;

    public float xBorderLen, yBorderLen;

    public Button ConfirmButton, CloseButton, MoveButton;
    public float gap = 0;

    Image bg;
    public GamepadMultiRowMenu containerMenu;
    /// <summary>
    /// Grid width and height, set in Refresh; every index conversion in this class uses them, and
    /// RefreshSlots reuses the slots built with the same values.
    /// </summary>
    int w = 0, h = 0;

    public RawImage[] horizontalBorders;
    public RawImage[] verticalBorders;

    ResourceContainerAction clickCallback, hoverCallback, rightClickCallback;
    NormalButtonCallback confirmCallback, cancelCallback, moveCallback;
    Rewired.Player inputHandler;

    /// <summary>
    /// Upper bound on grid width; zero or negative means no cap.
    /// </summary>
    int maxW = -1;

    List<string> markedList; // indicator for items that can't be stored, etc.
    bool enableButtons;
    bool hideText;

    /// <param name="onClickCallback">className.FunctionName</param>
    /// <param name="_confirmCallback">className.FunctionName</param>
    /// <param name="_cancelCallback">className.FunctionName</param>
    /// <param name="isDisplay">Should this be a display-only thing?</param>
    public void Init(string _header, ResourceContainer baseContainer, ResourceLoader _assetList, List<string> _markedItems, int _maxW, ResourceContainerAction onClickCallback, ResourceContainerAction onRightClickCallback, ResourceContainerAction _hoverCallback, 
        NormalButtonCallback _confirmCallback, NormalButtonCallback _cancelCallback, NormalButtonCallback _moveCallback, bool _enableButtons, bool isDisplay = false, bool _hideText = false) {
        // Registering here means any message on this channel, whatever its content, reaches
        // Receive and refreshes the slots.
        SingletonTemplate<ObserverEngine>.instance.AddListener(RC_UI_CHANNEL, this);
        this.header.text = _header;
        markedList = _markedItems;
        hideText = _hideText;
        enableButtons = _enableButtons;

        this.maxW = _maxW;

        hoverCallback = _hoverCallback;
        clickCallback = onClickCallback;
        rightClickCallback = onRightClickCallback;
        assetList = _assetList;

        // GetStackAmount reads the held trigger buttons from player 0's input.
        inputHandler = ReInput.players.GetPlayer(0);

        // bg and containerMenu fall back to components on this object only when not already set;
        // Refresh needs both, so this must run before it.
        if (bg == null) {
            bg = this.GetComponent<Image>();
        }
        if (containerMenu == null) {
            containerMenu = this.GetComponent<GamepadMultiRowMenu>();
        }
        currentContainer = baseContainer;

        // Refresh runs before the button callbacks are stored; it only reads the slot callbacks,
        // markedList, hideText and assetList set above.
        Refresh();

        confirmCallback = _confirmCallback;
        cancelCallback = _cancelCallback;
        moveCallback = _moveCallback;

        // Each button shows only when buttons are enabled and its callback exists; MoveButton is
        // optional and skipped when unassigned.
        if (!enableButtons || confirmCallback == null) {
            ConfirmButton.gameObject.SetActive(false);
        } else {
            ConfirmButton.gameObject.SetActive(true);
        }

        if (!enableButtons || cancelCallback == null) {
            CloseButton.gameObject.SetActive(false);
        } else {
            CloseButton.gameObject.SetActive(true);
        }

        if (MoveButton != null) {
            if (!enableButtons || moveCallback == null) {
                MoveButton.gameObject.SetActive(false);
            } else {
                MoveButton.gameObject.SetActive(true);
            }
        }

        // Container changes re-initialise the existing slots rather than rebuilding the grid.
        baseContainer.onContainerChanged.AddListener(RefreshSlots);

        // Display mode opens the menu straight away, passing false to AttemptOpen.
        if (isDisplay) {
            MenuManager.AttemptOpen(containerMenu, false);
        }
    }

    void RefreshSlots() {
        // The cursor is saved before ClearButtons and restored after the buttons are re-added, so
        // the selection stays on the same cell.
        int x = containerMenu.GetXIndex(), y = containerMenu.GetYIndex();

        containerMenu.ClearButtons(false, false);

        for (int y2 = 0; y2 < h; y2++) {
            for (int x2 = 0; x2 < w; x2++) {
                // Cells past storageCapacity are skipped, so the last row can be partly filled;
                // capacity 10 with w 4 gives rows of 4, 4 and 2.
                if(x2 + w * y2 >= currentContainer.storageCapacity) {
                    break;
                }
                // A cell holds an item only if the list reaches that index, the entry is non-null
                // and its amount is positive; any other cell is drawn blank with HideHint as its
                // handler.
                if (currentContainer.currentItems.Count > (x2 + w * y2) && currentContainer.currentItems[x2 + w * y2] != null && currentContainer.currentItems[x2 + w * y2].amount > 0) {
                    containerMenu.Add(activeSlots[x2 + y2 * w].GetComponent<Button>(), y2);

                    activeSlots[x2 + y2 * w].Init(currentContainer.currentItems[x2 + w * y2], assetList.GetResource(currentContainer.currentItems[x2 + y2 * w].key).icon, OnButtonClicked, OnRightClicked, OnButtonHover, x2, y2, hideText);
                    // check if this item is marked or not
                    activeSlots[x2 + y2 * w].SetMark(markedList.Contains(currentContainer.currentItems[x2 + w * y2].key));
                } else {
                    containerMenu.Add(activeSlots[x2 + y2 * w].GetComponent<Button>(), y2);
                    activeSlots[x2 + y2 * w].GetComponent<ResourceSlotUI>().InitBlank(HideHint);
                }
            }
        }

        containerMenu.SetY(y);
        containerMenu.SetX(x);
    }

    public ResourceSlotUI GetSlot(int slotnum) {
        // Indexes at or beyond the slot count return null.
        if(slotnum < activeSlots.Count) {
            return activeSlots[slotnum];
        } else {
            return null;
        }
    }

    void Refresh() {
        activeSlots.Clear();

        float slotBaseSideLen = -1; // dynamically attempt to figure this out of the cost resource slot's base.

        // The previous slot objects go back to the pool before new ones are created.
        Util.ReturnAllChildren(slotContainer);

        w = (currentContainer.storageCapacity / 3) + 1; // this approach will slowly expand UI after every third slot until unlock max
        // With capacity 10, w is 10 / 3 + 1 = 4; with maxW 3 it is capped to 3.
        if (maxW > 0 && w > maxW) {
            w = maxW;
        }
        // h is capacity divided by w, rounded up: capacity 10 and w 4 give 2 + 1 = 3 rows, while w
        // 3 gives 3 + 1 = 4.
        h = (currentContainer.storageCapacity / w) + (currentContainer.storageCapacity % w > 0 ? 1 : 0);

        if (slotBaseSideLen < 0) {
            // The prefab Image's width serves as both the width and the height of every cell.
            slotBaseSideLen = resourceSlotPrefab.GetComponent<Image>().rectTransform.sizeDelta.x;
        }

        // The background spans w by h cells of side plus gap, plus a border on each side: w 4,
        // side 32, gap 4 and xBorderLen 8 give 4 * 36 + 16 = 160 wide.
        bg.rectTransform.sizeDelta = new Vector3((w) * (gap + slotBaseSideLen) + (xBorderLen * 2), (h) * (gap + slotBaseSideLen) + (yBorderLen * 2));

        // Border strips are stretched over h - 2 (or w - 2) cells, and their uvRect is scaled to
        // the same count, one texture unit per cell.
        foreach (RawImage ri in horizontalBorders) {
            RectTransform rt = ri.transform as RectTransform;
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, (slotBaseSideLen + gap) * (h - 2));
            Rect temp = ri.uvRect;
            temp.height = (h - 2);
            ri.uvRect = temp;
        }
        foreach (RawImage ri in verticalBorders) {
            RectTransform rt = ri.transform as RectTransform;
            rt.sizeDelta = new Vector2((slotBaseSideLen + gap) * (w - 2), rt.sizeDelta.y);
            Rect temp = ri.uvRect;
            temp.width = (w - 2);
            ri.uvRect = temp;
        }

        containerMenu.ClearButtons(false, false);

        for (int y = 0; y < h; y++) {
            for (int x = 0; x < w; x++) {
                if (x + w * y >= currentContainer.storageCapacity) {
                    break;
                }
                // Slots come from the pool at this object's position; their final place is set
                // below through anchoredPosition.
                GameObject r = ColdwildPoolManager.Create(resourceSlotPrefab, transform.position, Quaternion.identity);
                r.transform.SetParent(slotContainer);

                if (currentContainer.currentItems.Count > (x + w * y) && currentContainer.currentItems[x + w * y] != null && currentContainer.currentItems[x + w * y].amount > 0) {
                    r.GetComponent<ResourceSlotUI>().Init(currentContainer.currentItems[x + w * y], assetList.GetResource(currentContainer.currentItems[x + w * y].key).icon, OnButtonClicked, OnRightClicked, OnButtonHover, x, y, hideText);
                    r.GetComponent<ResourceSlotUI>().SetMark(markedList.Contains(currentContainer.currentItems[x + w * y].key));
                } else {
                    r.GetComponent<ResourceSlotUI>().InitBlank(HideHint);
                }
                // Each button is added to menu row y, so gamepad rows match grid rows.
                containerMenu.Add(r.GetComponent<Button>(), y);
                // Slots are placed from the top-left inside the border, one side plus gap per
                // column rightward and per row downward; cell (1, 2) with side 32, gap 4 and
                // borders 8 sits at (44, -80).
                activeSlots.Add(r.GetComponent<ResourceSlotUI>());
                (r.transform as RectTransform).anchoredPosition = new Vector3(xBorderLen + (slotBaseSideLen + gap) * x, -yBorderLen - (slotBaseSideLen + gap) * y);
                // Scale is reset after reparenting so each slot shows at unit scale inside the
                // container.
                r.transform.localScale = Vector3.one;
            }
        }

        // The whole panel is drawn at double scale; the sizes above are in unscaled units.
        this.transform.localScale = Vector3.one * 2;
    }

    public void HideHint(int x, int y) {
        EffectDirector.activeDirector.HideHint();
    }

    private int GetStackAmount() {
        // L2 and R2 together give 1000, L2 alone 10, R2 alone 100, and neither 1; callers then
        // clamp the result to the stack's amount.
        if (inputHandler.GetButton(PlayerInputAxes.GetL2SpecialName())) {
            if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName())) {
                return 1000;
            }
            return 10;
        } else {
            if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName())) {
                return 100;
            }
            return 1;
        }
    }

    void OnButtonClicked(int x, int y) {

        // The callback receives the flat slot index and min(stack amount, item amount) in its two
        // int parameters; holding R2 on a stack of 40 passes 40.
        if (y < h && clickCallback != null && currentContainer.currentItems[x + w * y] != null) {
            int amount = GetStackAmount();
            clickCallback(this, x + w * y, Mathf.Min(amount, currentContainer.currentItems[x + w * y].amount));
        }
    }

    void OnRightClicked(int x, int y) {
        // With mouse and keyboard the action fires only on the frame the right button is released;
        // any other controller type fires on every call, which lets MarkAction work on a gamepad.
        if(SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD && Input.GetMouseButtonUp(1) 
            || SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] != ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD) {
            if (y < h && rightClickCallback != null && x + w * y < currentContainer.currentItems.Count && currentContainer.currentItems[x + w * y] != null) {
                int amount = GetStackAmount();
                rightClickCallback(this, x + w * y, Mathf.Min(amount, currentContainer.currentItems[x + w * y].amount));
            }
        }
    }

    void OnButtonHover(int x, int y) {
        if (y < h && hoverCallback != null) {
            // If the container menu is open but not the current menu, hovering a slot makes it
            // current before the callback runs.
            if (MenuManager.currentManager.getCurrentMenu() != containerMenu &&
            MenuManager.currentManager.isOpen(containerMenu)) {
                MenuManager.AttemptOpen(containerMenu, true);
            }
            int amount = GetStackAmount();
            hoverCallback(this, x + (w * y), Mathf.Min(amount, currentContainer.currentItems[x + w * y].amount));
            
        }
    }

    public delegate void NormalButtonCallback();

    public void ConfirmAction() {
        if(confirmCallback != null) {
            confirmCallback();
        }
    }

    public void MarkAction() {
        // Uses the menu's current cursor cell, so it goes through the same controller and bounds
        // checks as a right-click.
        OnRightClicked(containerMenu.GetXIndex(), containerMenu.GetYIndex());
    }

    public void CloseAction() {
        if (cancelCallback != null) {
            cancelCallback();
        }
    }

    public void MoveAction() {
        if(moveCallback != null) {
            moveCallback();
        }
    }

    public ResourceContainer.StoredItem RemoveLastExistingItem() {
        return null;
    }

    public Vector2 GetSlotButtonPosition(int slotNum) {
        // Converts a slot number to a grid cell: with w 4, slot 9 is x 1, y 2.
        return containerMenu.GetButtonPosition(slotNum % w, slotNum / w);
    }

    public GameObject GetButtonObject(int slotNum) {
        return containerMenu.GetButtonObject(slotNum % w, slotNum / w);
    }

    public delegate void ResourceContainerAction(ResourceContainerUI activeContainer, int x, int y);

    public static readonly string RC_UI_CHANNEL = "ResourceContainerUI";
    public static readonly string RC_UI_REFRESH = "Refresh";
    /// <summary>
    /// Any message on the channel refreshes the slots; its content is not read.
    /// </summary>
    public void Receive(ObserverMessage message) {
        this.RefreshSlots();
    }

    public void OnDisable() {
        if (currentContainer != null) {
            // Disabling the panel rearranges the container through AutoArrange.
            currentContainer.AutoArrange();
        }
    }
}
