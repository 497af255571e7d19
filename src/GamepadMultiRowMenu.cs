/*
 * Drives a grid of UI Selectables (rows of buttons) with Rewired gamepad input for one player.
 * Update counts down the arrow repeat delays, reads movement or scroll axes, and moves a
 * column/row cursor through GoUp/GoDown/GoLeft/GoRight. Those moves wrap or stop at edges, fire
 * UnityEvents, and move a selection indicator over the chosen Selectable. Confirm and the other
 * face and shoulder buttons dispatch to the matching UnityEvents. MenuManager opens and closes the
 * menu through MenuEnable/MenuDisable. TurnOn only raises a flag, and Update turns that flag into
 * interactable on a later frame. Add and ClearButtons rebuild the grid at runtime and keep each
 * MultirowMenuButton's back-reference and coordinates in step.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GamepadMultiRowMenu : MonoBehaviour, MenuManager.Menu
{
    /// <summary>
    /// Rewired player index used to fetch inputHandler and to look up the confirm button name.
    /// </summary>
    public int pNum;
    public bool resetChoiceOnReopen;
    public bool strictDirectionControls;
    [HideInInspector]
    public bool interactable;
    [HideInInspector]
    public bool turnOn;
    public Rewired.Player inputHandler;
    public Text title;
    public ButtonRow[] rows;
    /// <summary>
    /// Column within the row indexY; the two indices together address rows[indexY].buttons[indexX].
    /// </summary>
    private int indexX;
    private int indexY;
    public RectTransform selectionIndicator;
    public UnityEvent onleftButton;
    public UnityEvent onRightButton;
    public UnityEvent onUpButton;
    public UnityEvent onDownButton;
    public UnityEvent onRightBorderReached;
    public UnityEvent onLeftBorderReached;
    public UnityEvent onTopBorderReached;
    public UnityEvent onBottomBorderReached;
    public UnityEvent onPauseButton;
    public UnityEvent onCancelButton;
    public UnityEvent onYButton;
    public UnityEvent onTravelButton;
    public UnityEvent onR1Button;
    public UnityEvent onR2Button;
    public UnityEvent onL1Button;
    public UnityEvent onL2Button;
    private bool initialized;
    private float buttonPressDelay;
    /// <summary>
    /// Seconds left before another horizontal move is allowed; set to ARROW_PRESS_DELAY after each
    /// move and counted down in Update.
    /// </summary>
    private float xArrowPressDelay;
    private float yArrowPressDelay;
    private const float BUTTON_SENSITIVITY_DELAY = 0.25f;
    private const float SLIDER_SENSITIVITY_DELAY = 0.2f;

    public bool hideIndicatorOnDisable = true;
    public bool hideOnMinimize = true;
    public bool hideOnTurnOff = true;
    public bool resetChoiceOnEnable = true;
    /// <summary>
    /// Number of upcoming Update calls that still run RepositionIndicator; OnEnable sets 2 and
    /// RefreshIndicator sets 1.
    /// </summary>
    private int reposition = 2;
    public bool allowMouseSelection = true;
    /// <summary>
    /// When true, moving past an edge wraps to the other side; when false, the index stays at the
    /// edge and the border event fires instead of the move event.
    /// </summary>
    public bool circular = true;
    /// <summary>
    /// Repeat interval in seconds while a direction is held.
    /// </summary>
    public float ARROW_PRESS_DELAY = 0.25f;

    /// <summary>
    /// Serializable so rows can be set in the Inspector; the empty array lets Add resize a fresh
    /// row without a null check.
    /// </summary>
    [Serializable]
    public class ButtonRow
    {
        public Selectable[] buttons;

        public ButtonRow()
        {
            buttons = new Selectable[0];
        }
    }

    private enum AXIS_ID
    {
        RIGHT = 0,
        LEFT = 1,
        UP = 2,
        DOWN = 3,
        NONE = 4,
    }

    public int GetXIndex()
    {
        return indexX;
    }

    public int GetYIndex()
    {
        return indexY;
    }

    /// <summary>
    /// Steps one column left, floored at 0, without wrapping, firing events or moving the
    /// indicator.
    /// </summary>
    public void ReduceIndex()
    {
        indexX--;
        if (indexX < 0)
        {
            indexX = 0;
        }
    }

    /// <summary>
    /// Returns with nothing changed when there are no rows, indexY is past the end, or the current
    /// row is empty. When not interactable, only the indicator is hidden. Otherwise, if the column
    /// exists and is non-null, the Selectable is selected and the indicator is sized from its width
    /// and moved onto its position. An out-of-range column leaves everything as it was.
    /// </summary>
    public void RepositionIndicator()
    {
        if (rows == null || rows.Length <= indexY || rows[indexY].buttons.Length == 0)
            return;

        if (!interactable)
        {
            if (selectionIndicator != null)
            {
                selectionIndicator.gameObject.SetActive(false);
            }
        }
        else if (rows[indexY].buttons.Length > indexX && rows[indexY].buttons[indexX] != null)
        {
            Selectable selected = rows[indexY].buttons[indexX];
            if (selectionIndicator != null)
            {
                selectionIndicator.gameObject.SetActive(true);
            }
            selected.Select();
            if (selectionIndicator != null)
            {
                if (!selectionIndicator.gameObject.activeInHierarchy)
                {
                    selectionIndicator.gameObject.SetActive(true);
                }
                // The button's width (sizeDelta.x) and object go to the indicator's Selector so it
                // can fit the button.
                RectTransform selectedRect = selected.transform as RectTransform;
                selectionIndicator.GetComponent<Selector>().Adjust(selectedRect.sizeDelta.x, selected.gameObject);
                selectionIndicator.position = selectedRect.position;
            }
        }
    }

    /// <summary>
    /// Every enable starts non-interactable, so input waits for TurnOn or SetInteractable, and
    /// schedules two indicator placements. The one-time loop tells each Inspector-assigned
    /// MultirowMenuButton its menu and grid coordinates; buttons added later are wired by Add
    /// instead.
    /// </summary>
    void OnEnable()
    {
        interactable = false;
        inputHandler = Rewired.ReInput.players.GetPlayer(pNum);
        reposition = 2;
        if (!initialized)
        {
            initialized = true;
            for (int y = 0; y < rows.Length; y++)
            {
                for (int x = 0; x < rows[y].buttons.Length; x++)
                {
                    MultirowMenuButton menuButton = rows[y].buttons[x].GetComponent<MultirowMenuButton>();
                    if (menuButton != null)
                    {
                        menuButton.parentMenu = this;
                        menuButton.x = x;
                        menuButton.y = y;
                    }
                }
            }
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Step order each frame: pending repositions, the turn-on request, delay countdown,
    /// directional moves, then at most one button press.
    /// </summary>
    void Update()
    {
        if (reposition > 0)
        {
            RepositionIndicator();
            reposition--;
        }
        if (!interactable)
        {
            // Turning on here returns before reading input, so the first navigation or press is
            // read on the following frame.
            if (turnOn)
            {
                turnOn = false;
                interactable = true;
                RepositionIndicator();
            }
            return;
        }

        // Unscaled time keeps the repeat delays running when Time.timeScale is 0.
        buttonPressDelay -= Time.unscaledDeltaTime;
        xArrowPressDelay -= Time.unscaledDeltaTime;
        yArrowPressDelay -= Time.unscaledDeltaTime;

        float vertical = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
        float horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
        // Movement-stick input below the 0.33 dead zone on both axes falls back to the scroll
        // axes.
        if (Mathf.Abs(horizontal) < 0.33f && Mathf.Abs(vertical) < 0.33f)
        {
            vertical = inputHandler.GetAxis(PlayerInputAxes.GetVScrollAxis());
            horizontal = inputHandler.GetAxis(PlayerInputAxes.GetHScrollAxis());
        }
        // A diagonal beyond the dead zone on both axes is ignored entirely, so strict menus never
        // move both ways in one frame.
        if (strictDirectionControls && Mathf.Abs(horizontal) > 0.33f && Mathf.Abs(vertical) > 0.33f)
        {
            vertical = 0;
            horizontal = 0;
        }

        if (vertical > 0.33f)
        {
            if (yArrowPressDelay <= 0)
                GoUp();
        }
        else if (vertical < -0.33f)
        {
            if (yArrowPressDelay <= 0)
                GoDown();
        }
        else
        {
            // A neutral axis drains the delay by an extra half interval per frame, so a quick
            // release and re-press moves at once. With 0.25, a 0.25 delay drops by about 0.125
            // plus the frame time each frame and is at or below 0 after two neutral frames.
            yArrowPressDelay -= ARROW_PRESS_DELAY / 2f;
        }

        if (horizontal > 0.33f)
        {
            if (xArrowPressDelay <= 0)
                GoRight();
        }
        else if (horizontal < -0.33f)
        {
            if (xArrowPressDelay <= 0)
                GoLeft();
        }
        else
        {
            xArrowPressDelay -= ARROW_PRESS_DELAY / 2f;
        }

        // Rechecked because the moves above invoke UnityEvents, which can turn the menu off within
        // the same frame.
        if (!interactable)
            return;

        // The else-if chain handles only one button per frame, in this priority: confirm, cancel,
        // pause, X, Y, R1, R2, L1, L2.
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(pNum)))
        {
            if (rows.Length > indexY && rows[indexY].buttons.Length > indexX)
            {
                Selectable selected = rows[indexY].buttons[indexX];
                // Confirm clicks a Button only if it is interactable, flips a Toggle regardless of
                // its interactable state, and does nothing for other Selectables such as sliders.
                if (selected is Button && selected.interactable)
                {
                    ((Button)selected).onClick.Invoke();
                }
                else if (selected is Toggle)
                {
                    Toggle toggle = (Toggle)selected;
                    toggle.isOn = !toggle.isOn;
                }
            }
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            if (onCancelButton != null)
                onCancelButton.Invoke();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetPauseButtonName()))
        {
            if (onPauseButton != null)
                onPauseButton.Invoke();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetXSpecialButtonName()))
        {
            if (onTravelButton != null)
                onTravelButton.Invoke();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetYSpecialButtonName()))
        {
            if (onYButton != null)
                onYButton.Invoke();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetR1SpecialName()))
        {
            if (onR1Button != null)
                onR1Button.Invoke();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetR2SpecialName()))
        {
            if (onR2Button != null)
                onR2Button.Invoke();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetL1SpecialName()))
        {
            if (onL1Button != null)
                onL1Button.Invoke();
        }
        else if (inputHandler.GetButtonDown(PlayerInputAxes.GetL2SpecialName()))
        {
            if (onL2Button != null)
                onL2Button.Invoke();
        }
    }

    /// <summary>
    /// Returns with a warning when the cursor does not point at an existing button, which includes
    /// any empty row. On a Slider, right changes the value instead of the column, so horizontal
    /// input never leaves a slider. Otherwise the column advances, wrapping or clamping per
    /// circular. The repeat delay is set in both cases.
    /// </summary>
    public void GoRight()
    {
        if (rows.Length <= indexY || indexX < 0 || indexX >= rows[indexY].buttons.Length)
        {
            Debug.LogWarning("Wrong navigation index x: " + indexX + " index y: " + indexY);
            if (rows.Length > indexY)
            {
                Debug.LogWarning("Rows length?" + rows.Length + " rows index y length?" + rows[indexY].buttons.Length);
            }
            return;
        }

        if (rows[indexY].buttons[indexX] is Slider)
        {
            Slider slider = (Slider)rows[indexY].buttons[indexX];
            // The step is a tenth of the slider's range, or 1 for whole-number sliders; for
            // example, a range of 0 to 50 gives a step of 5.
            float step = (slider.maxValue - slider.minValue) / 10f;
            if (slider.wholeNumbers)
                step = 1;
            slider.value += step;
        }
        else
        {
            bool moved = true;
            indexX++;
            if (indexX >= rows[indexY].buttons.Length)
            {
                if (circular)
                {
                    indexX = 0;
                }
                else
                {
                    indexX = rows[indexY].buttons.Length - 1;
                    moved = false;
                }
            }
            if (moved && onRightButton != null)
            {
                onRightButton.Invoke();
            }
            else if (!moved && onRightBorderReached != null)
            {
                Debug.Log("Right border reached");
                onRightBorderReached.Invoke();
            }
            Debug.Log("New index?" + indexX);
            RepositionIndicator();
        }
        xArrowPressDelay = ARROW_PRESS_DELAY;
    }

    public void GoDown()
    {
        // Mathf.Max lets indexX 0 pass on an empty row, so vertical moves still work from empty
        // rows, unlike horizontal ones.
        if (rows.Length <= indexY || indexX < 0 || indexX > Mathf.Max(0, rows[indexY].buttons.Length - 1))
        {
            Debug.LogWarning("Wrong navigation index x: " + indexX + " index y: " + indexY);
            return;
        }

        yArrowPressDelay = ARROW_PRESS_DELAY;
        bool moved = true;
        indexY++;
        if (indexY >= rows.Length)
        {
            if (circular)
            {
                indexY = 0;
            }
            else
            {
                indexY = rows.Length - 1;
                moved = false;
            }
            // The border event fires before the column is clamped and the indicator moves.
            if (!moved && onBottomBorderReached != null)
                onBottomBorderReached.Invoke();
        }
        // Keeps the column inside the new row: moving from column 3 into a row of two buttons
        // lands on column 1, and an empty row gives 0.
        if (rows.Length != 0 && rows[indexY].buttons.Length <= indexX)
        {
            indexX = Mathf.Max(0, rows[indexY].buttons.Length - 1);
        }
        if (moved && onDownButton != null)
        {
            Debug.Log("Down " + gameObject.name);
            onDownButton.Invoke();
        }
        RepositionIndicator();
    }

    public void GoUp()
    {
        if (rows.Length <= indexY || indexX < 0 || indexX > Mathf.Max(0, rows[indexY].buttons.Length - 1))
        {
            Debug.LogWarning("Wrong navigation index x: " + indexX + " index y: " + indexY + " at " + gameObject.name);
            return;
        }

        yArrowPressDelay = ARROW_PRESS_DELAY;
        // Mirrors GoDown, except that wrapping goes to the last row.
        indexY--;
        bool moved = true;
        if (indexY < 0)
        {
            if (circular)
            {
                indexY = rows.Length - 1;
            }
            else
            {
                indexY = 0;
                moved = false;
            }
            if (!moved && onTopBorderReached != null)
                onTopBorderReached.Invoke();
        }
        // Clamps the column the same way as GoDown, for example from column 3 to column 1 in a
        // two-button row.
        if (rows[indexY].buttons.Length <= indexX)
        {
            indexX = Mathf.Max(0, rows[indexY].buttons.Length - 1);
        }
        if (moved && onUpButton != null)
        {
            onUpButton.Invoke();
        }
        RepositionIndicator();
    }

    public void GoLeft()
    {
        if (rows.Length <= indexY || indexX < 0 || indexX >= rows[indexY].buttons.Length)
        {
            Debug.LogWarning("Wrong navigation index x: " + indexX + " index y: " + indexY);
            return;
        }

        // Same slider handling as GoRight with the step subtracted; Unity's Slider keeps the value
        // within its minimum and maximum.
        if (rows[indexY].buttons[indexX] is Slider)
        {
            Slider slider = (Slider)rows[indexY].buttons[indexX];
            float step = (slider.maxValue - slider.minValue) / 10f;
            if (slider.wholeNumbers)
                step = 1;
            slider.value -= step;
        }
        else
        {
            indexX--;
            bool moved = true;
            if (indexX < 0)
            {
                if (circular)
                {
                    // Wrapping left lands on the row's last button.
                    indexX = rows[indexY].buttons.Length - 1;
                }
                else
                {
                    indexX = 0;
                    moved = false;
                }
            }
            if (moved && onleftButton != null)
            {
                Debug.Log("Left" + gameObject.name);
                onleftButton.Invoke();
            }
            else if (!moved && onLeftBorderReached != null)
            {
                onLeftBorderReached.Invoke();
            }
            RepositionIndicator();
        }
        xArrowPressDelay = ARROW_PRESS_DELAY;
    }

    /// <summary>
    /// With these set to null, the null checks in the Go methods skip border events entirely, while
    /// the move events still fire.
    /// </summary>
    public void ClearBorderCallbacks()
    {
        onLeftBorderReached = null;
        onRightBorderReached = null;
        onTopBorderReached = null;
        onBottomBorderReached = null;
    }

    /// <summary>
    /// Coordinates are taken without bounds checks; RepositionIndicator skips placement when they
    /// fall outside the grid.
    /// </summary>
    public void SelectedByMouse(int _indexX, int _indexY)
    {
        if (!allowMouseSelection)
            return;
        indexX = _indexX;
        indexY = _indexY;
        RepositionIndicator();
    }

    /// <summary>
    /// Makes the menu interactable only through the turnOn flag on the next Update. The choice
    /// resets to 0,0 on a fresh open when resetChoiceOnEnable is set, or on a reopen when
    /// resetChoiceOnReopen is set.
    /// </summary>
    public void TurnOn(bool reopening)
    {
        turnOn = true;
        if (selectionIndicator != null)
        {
            selectionIndicator.gameObject.SetActive(true);
        }
        if ((resetChoiceOnEnable && !reopening) || (reopening && resetChoiceOnReopen))
        {
            indexX = 0;
            indexY = 0;
        }
    }

    /// <summary>
    /// Clearing turnOn as well cancels a TurnOn that Update has not consumed yet.
    /// </summary>
    public void TurnOff()
    {
        turnOn = false;
        interactable = false;
        if (hideIndicatorOnDisable && selectionIndicator != null)
        {
            selectionIndicator.gameObject.SetActive(false);
        }
    }

    public string GetId()
    {
        return gameObject.name;
    }

    /// <summary>
    /// Activating the object runs OnEnable first, which clears interactable, and TurnOn then queues
    /// the turn-on for Update.
    /// </summary>
    public void MenuEnable(bool reopening)
    {
        gameObject.SetActive(true);
        if (selectionIndicator != null)
        {
            selectionIndicator.gameObject.SetActive(true);
        }
        TurnOn(reopening);
    }

    /// <summary>
    /// The indicator is always hidden. Whether the whole object is deactivated depends on
    /// hideOnMinimize when minimizing and on hideOnTurnOff otherwise.
    /// </summary>
    public void MenuDisable(bool minimizing)
    {
        if (selectionIndicator != null)
        {
            selectionIndicator.gameObject.SetActive(false);
        }
        TurnOff();
        if ((!minimizing && hideOnTurnOff) || (minimizing && hideOnMinimize))
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Appends the Selectable to the end of the given row, growing rows as needed with empty rows
    /// in between. For example, one existing row and Add(b, 2) give three rows, with b at
    /// rows[2].buttons[0]. The indicator is not refreshed here.
    /// </summary>
    public void Add(Selectable newButton, int rowIndex = 0)
    {
        if (rows.Length <= rowIndex)
        {
            Array.Resize(ref rows, rowIndex + 1);
            for (int i = 0; i < rows.Length; i++)
            {
                if (rows[i] == null)
                {
                    rows[i] = new ButtonRow();
                }
            }
        }

        Array.Resize(ref rows[rowIndex].buttons, rows[rowIndex].buttons.Length + 1);
        int newIndex = rows[rowIndex].buttons.Length - 1;
        rows[rowIndex].buttons[newIndex] = newButton;

        MultirowMenuButton menuButton = newButton.GetComponent<MultirowMenuButton>();
        if (menuButton != null)
        {
            menuButton.parentMenu = this;
            menuButton.x = newIndex;
            menuButton.y = rowIndex;
        }
    }

    /// <summary>
    /// Schedules one indicator placement on the next Update. Moving the indicator to the last
    /// sibling draws it above the other UI children of its parent.
    /// </summary>
    public void RefreshIndicator()
    {
        reposition = 1;
        if (selectionIndicator != null)
        {
            selectionIndicator.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Empties the grid and resets the cursor to 0,0. Button objects are destroyed or returned to
    /// ColdwildPoolManager only when actuallyRemoveButtons is set; otherwise they are only dropped
    /// from the rows.
    /// </summary>
    public void ClearButtons(bool actuallyRemoveButtons = false, bool returnToPool = false)
    {
        for (int y = 0; y < rows.Length; y++)
        {
            for (int x = 0; x < rows[y].buttons.Length; x++)
            {
                if (actuallyRemoveButtons)
                {
                    if (returnToPool)
                        ColdwildPoolManager.Return(rows[y].buttons[x].gameObject);
                    else
                        Destroy(rows[y].buttons[x].gameObject);
                }
                rows[y].buttons[x] = null;
            }
        }
        indexX = 0;
        indexY = 0;
        Array.Resize(ref rows, 0);
        RefreshIndicator();
    }

    /// <summary>
    /// No bounds check; the indicator follows on the next Update through RefreshIndicator.
    /// </summary>
    public void SetX(int newX)
    {
        indexX = newX;
        RefreshIndicator();
    }

    public void SetY(int newY)
    {
        indexY = newY;
        RefreshIndicator();
    }

    /// <summary>
    /// Returns the world position with z dropped, or Vector2.zero when the coordinates are past the
    /// grid; only the upper bounds are checked.
    /// </summary>
    public Vector2 GetButtonPosition(int x, int y)
    {
        if (rows.Length > y && rows[y].buttons.Length > x)
        {
            return (rows[y].buttons[x].transform as RectTransform).position;
        }
        Debug.Log("Button position not found");
        return Vector2.zero;
    }

    public GameObject GetButtonObject(int x, int y)
    {
        if (rows.Length > y && rows[y].buttons.Length > x)
        {
            return rows[y].buttons[x].gameObject;
        }
        Debug.Log("Button not found");
        return null;
    }

    /// <summary>
    /// Unlike TurnOn alone, this makes the menu interactable immediately. TurnOn(false) still
    /// applies the resetChoiceOnEnable reset.
    /// </summary>
    public void SetInteractable(bool isInteractable)
    {
        interactable = isInteractable;
        if (interactable)
        {
            TurnOn(false);
            RefreshIndicator();
        }
        else
        {
            TurnOff();
        }
    }

    /// <summary>
    /// Sets the ScrollRect's vertical normalized position from the selected button's height
    /// relative to the first button of the last row and the container, clamped to 0 to 1. For
    /// example, with the container at 500, the last row at 100 and the selection at 300, the result
    /// is 200 / 800 = 0.25. A selection on the last row gives 0. Horizontal position is always set
    /// to 0.
    /// </summary>
    public void ScrollwithButtonPress(ScrollRect scrollableRect, RectTransform containerElement)
    {
        if (indexY < 0 || indexY >= rows.Length || indexX >= rows[indexY].buttons.Length)
            return;

        float containerY = containerElement.transform.position.y;
        float lastRowY = rows[rows.Length - 1].buttons[0].transform.position.y;
        float selectedY = rows[indexY].buttons[indexX].transform.position.y;
        float normalized = (selectedY - lastRowY) / (2f * (containerY - lastRowY));
        scrollableRect.normalizedPosition = new Vector2(0, Mathf.Max(0, Mathf.Min(1, normalized)));
    }
}
