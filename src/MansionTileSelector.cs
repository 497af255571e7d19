/*
 * Drives the mansion editor's tile palette. It opens an overlay menu and lists the chosen layer's
 * tiles in five-column rows under translated group headers. A picked tile or the eraser is handed
 * to MansionDisplay, which gets Refocus to bring the palette back and ShowMansionCosts to redraw
 * the cost window. Show must run first, since SetStage and every later action read the stored
 * MansionDisplay. SetStage picks the layer's tileset and regroups it into tileGroups; Refresh then
 * rebuilds the pooled buttons from tileGroups, so each stage change is followed by Refresh.
 * Closing with changes goes through a purchase or discard prompt before the design is finalized.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class MansionTileSelector : MonoBehaviour
{
	/// <summary>
	/// Layer being edited. Its enum order differs from the on-screen button order; SetStage maps it
	/// through buttonIndex, and the swap methods follow the button order.
	/// </summary>
	private MansionTileStruct.MansionLayer currentStage;
	public Image activePartTarget;
	public Button eraserButton;
	public Sprite eraserDown;
	public Sprite eraserUp;
	public Button[] modeButtons;
	public Image referenceImage;
	public Sprite[] sampleImages;
	private bool basePosSet;
	/// <summary>
	/// Resting anchored position of the menu, captured on the first Show. Open and close animations
	/// slide between it and a point 250 units to its left.
	/// </summary>
	private Vector2 basePos;
	public TextMeshProUGUI header;
	public ResourceCostDisplays blockPriceHint;
	public RectTransform listContainer;
	public GamepadMultiRowMenu menu;
	public GameObject tileButtonPrefab;
	public GameObject sectionPrefab;
	/// <summary>
	/// Set by Refresh when the list is taller than baseHeight. AdjustElement only scrolls to follow
	/// the selection while it is true.
	/// </summary>
	private bool adjustable;
	/// <summary>
	/// Refresh uses the literal values 5, 27 and 44 rather than these constants, so changing a
	/// constant here alone does not move the layout.
	/// </summary>
	public const int TILES_PER_ROW = 5;
	private const int Y_TILE_DISTANCE = 27;
	private const int GROUP_HEADER_HEIGHT = 44;
	private const float BASE_X = 0f;
	private const float ISLAND_X = 15f;
	private const float CITY_X = 31f;
	private const float CITY_DISTANCE_X = 147f;
	/// <summary>
	/// The current layer's tiles bucketed by subGroupIndex. Refresh also uses that key as the
	/// translation key for each section header, and SetStage rebuilds the whole map.
	/// </summary>
	public Dictionary<string, Dictionary<int, MansionTileImage>> tileGroups;
	public Dictionary<int, MansionTileImage> currentSelectedTileset;
	public ScrollRect scrollableRect;
	public MansionCostsWindow mansionCostWindow;
	private float baseHeight;
	private float totalHeight;
	private const float SCROLL_SPEED = 0.5f;
	private const float SCROLL_DELAY = 0.2f;
	private Player inputHandler;
	private MansionDisplay mansionDisplay;

	public void ShowMansionCosts()
	{
		// Passed to MansionDisplay.StartDesign and StartRemoval as a callback. It redraws the cost
		// window from the display's current mansionCosts against the ship container and the
		// mansion inventory.
		mansionCostWindow.Show(
			mansionDisplay.mansionCosts,
			Profile.getInstance().activeSession.getPlayerShip().mainShipContainer,
			mansionDisplay.mansion.inventory);
	}

	private void OnEnable()
	{
		// Rewired player 0 is fetched again on every enable and is read each frame in Update.
		inputHandler = ReInput.players.GetPlayer(0);
		// Reads the visible list height once. The check against 1 retries while the container has
		// not yet been measured; after that the value is kept.
		if (baseHeight < 1f)
		{
			baseHeight = listContainer.rect.height;
		}
	}

	public void Show(MansionDisplay _display, bool reset)
	{
		// Map scene controls stay blocked until CloseWithCallback re-enables them. With reset true
		// the palette returns to the structure layer; otherwise the previous layer and its
		// tileGroups are kept.
		LocalMapScene.instance.sceneControls.disableControls = true;
		activePartTarget.sprite = null;
		activePartTarget.rectTransform.sizeDelta = Vector2.zero;
		mansionDisplay = _display;
		mansionCostWindow.Show(
			mansionDisplay.mansionCosts,
			Profile.getInstance().activeSession.getPlayerShip().mainShipContainer,
			mansionDisplay.mansion.inventory);

		MusicHolder.instance.PlayButtonConfirm();
		if (!basePosSet)
		{
			basePosSet = true;
			basePos = (menu.transform as RectTransform).anchoredPosition;
		}
		if (reset)
		{
			SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
		}
		// The selection indicator stays invisible during the slide. The open callback restores it
		// only if the layer has tiles, so an empty palette shows no cursor.
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.OpenWithOverlay(base.gameObject, menu.gameObject, menu, basePos - new Vector2(250f, 0f), delegate
		{
			if (currentSelectedTileset.Count > 0)
			{
				menu.selectionIndicator.transform.localScale = Vector3.one;
				menu.RefreshIndicator();
				mansionCostWindow.Show(
					null,
					Profile.getInstance().activeSession.getPlayerShip().mainShipContainer,
					mansionDisplay.mansion.inventory);
			}
		}, basePos, true, true, true);
		// Refresh runs right away rather than in the open callback, so the buttons already exist
		// while the menu slides in.
		Refresh();
	}

	public void SwapModeUp()
	{
		// Steps one button up the side bar, whose order is structure, columns, facade,
		// decorations, ground. Because this is not the enum order, each case names its target. At
		// STRUCTURE_BASICS (value 0) the guard makes it a no-op.
		if (currentStage > 0)
		{
			switch (currentStage)
			{
				case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
					SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
					break;
				case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
					SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
					break;
				case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
					SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
					break;
				case MansionTileStruct.MansionLayer.GROUND_DECOR:
					SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
					break;
			}
			Refresh();
		}
	}

	public void SwapModeDown()
	{
		// Mirror of SwapModeUp. The guard stops at GROUND_DECOR, the last real layer (LAYER_AMOUNT
		// - 1 = 4).
		if (currentStage < MansionTileStruct.MansionLayer.LAYER_AMOUNT - 1)
		{
			switch (currentStage)
			{
				case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
					SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
					break;
				case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
					SetStage(MansionTileStruct.MansionLayer.GROUND_DECOR);
					break;
				case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
					SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
					break;
				case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
					SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
					break;
			}
			Refresh();
		}
	}

	public void SetStage(MansionTileStruct.MansionLayer newStage)
	{
		// Switches the active layer without rebuilding the list; callers run Refresh afterwards.
		int buttonIndex;
		// Every mode button's tween is killed and snapped back to x 45 before the chosen one
		// slides out to 60, so a quick switch cannot leave two buttons extended.
		for (int i = 0; i < modeButtons.Length; i++)
		{
			modeButtons[i].transform.DOKill();
			(modeButtons[i].transform as RectTransform).anchoredPosition = new Vector2(45f, (modeButtons[i].transform as RectTransform).anchoredPosition.y);
		}

		buttonIndex = 0;
		currentStage = newStage;
		// buttonIndex is the layer's on-screen position, not its enum value. It also picks the
		// reference image, so sampleImages must follow the button order.
		switch (newStage)
		{
			case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
				buttonIndex = 0;
				currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.structTileImages;
				header.text = TranslationHandler.Translate("tab_structure");
				break;
			case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
				buttonIndex = 3;
				currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.structureDecorTileImages;
				header.text = TranslationHandler.Translate("tab_decorations");
				break;
			case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
				buttonIndex = 2;
				currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.facadeTileImages;
				header.text = TranslationHandler.Translate("tab_facade");
				break;
			case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
				buttonIndex = 1;
				currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.columnTileImages;
				header.text = TranslationHandler.Translate("tab_columns");
				break;
			case MansionTileStruct.MansionLayer.GROUND_DECOR:
				buttonIndex = 4;
				currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.groundDecorImages;
				header.text = TranslationHandler.Translate("tab_ground");
				break;
		}
		(modeButtons[buttonIndex].transform as RectTransform).DOAnchorPosX(60f, 0.4f);
		referenceImage.sprite = sampleImages[buttonIndex];
		tileGroups = new Dictionary<string, Dictionary<int, MansionTileImage>>();
		// Tile ids are unique within one tileset dictionary, so Add into a group cannot collide. A
		// group dictionary is created the first time its subGroupIndex appears.
		foreach (KeyValuePair<int, MansionTileImage> item in currentSelectedTileset)
		{
			if (!tileGroups.ContainsKey(item.Value.subGroupIndex))
			{
				tileGroups.Add(item.Value.subGroupIndex, new Dictionary<int, MansionTileImage>());
			}
			tileGroups[item.Value.subGroupIndex].Add(item.Key, item.Value);
		}
		// If the eraser is active, removal is restarted for the new layer, so erasing targets the
		// layer the palette now shows.
		if (mansionDisplay.getCurrentCursorMode() == MansionDisplay.CURSOR_MODE.REMOVAL)
		{
			mansionDisplay.StartRemoval(currentStage, Refocus, ShowMansionCosts);
			eraserButton.image.sprite = eraserDown;
		}
		else
		{
			eraserButton.image.sprite = eraserUp;
		}
	}

	public void HideOverlay()
	{
		FadeUtil.FadeOutBg(base.gameObject, 0.25f, 0f, 0f);
	}

	public void SwitchToStructureSelection()
	{
		MenuManager.AttemptOpen(menu);
		SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
		Refresh();
	}

	public void SwitchToFacadeSelection()
	{
		MenuManager.AttemptOpen(menu);
		SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
		Refresh();
	}

	public void SwitchToStructureDecorSelection()
	{
		MenuManager.AttemptOpen(menu);
		SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
		Refresh();
	}

	public void SwitchToStairColumnSelection()
	{
		MenuManager.AttemptOpen(menu);
		SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
		Refresh();
	}

	public void SwitchToGroundDecorSelection()
	{
		MenuManager.AttemptOpen(menu);
		SetStage(MansionTileStruct.MansionLayer.GROUND_DECOR);
		Refresh();
	}

	public void Close()
	{
		Close(null);
	}

	public void Close(Util.VoidCallback callback)
	{
		// With no changes it closes at once and runs callback. With changes it redraws the costs
		// and asks. When affordable, yes buys and approves the redesign and no cancels it. When
		// not affordable, the go-back choice has no action and leaves the editor open, while
		// discard cancels. Both modal paths close with null, so callback only runs on the
		// unchanged path.
		if (mansionDisplay.HasMadeChanges())
		{
			mansionCostWindow.Show(
				mansionDisplay.mansionCosts,
				Profile.getInstance().activeSession.getPlayerShip().mainShipContainer,
				mansionDisplay.mansion.inventory);

			if (mansionDisplay.CanAfford(
				Profile.getInstance().activeSession.resources,
				Profile.getInstance().activeSession.getPlayerShip().mainShipContainer,
				mansionDisplay.mansion.inventory))
			{
				ModalMenu.currentMenu.Show(TranslationHandler.Translate("mansion_changed_confirm_purchase"), TranslationHandler.Translate("mansion_yes"), TranslationHandler.Translate("mansion_no"), delegate
				{
					mansionDisplay.Purchase(
						Profile.getInstance().activeSession.resources,
						Profile.getInstance().activeSession.getPlayerShip().mainShipContainer,
						mansionDisplay.mansion.inventory);
					mansionDisplay.ApproveRedesign();
					CloseWithCallback(null);
				}, delegate
				{
					mansionDisplay.CancelRedesign();
					CloseWithCallback(null);
				});
			}
			else
			{
				ModalMenu.currentMenu.Show(TranslationHandler.Translate("mansion_not_enough_resources"), TranslationHandler.Translate("mansion_go_back"), TranslationHandler.Translate("mansion_discard"), null, delegate
				{
					mansionDisplay.CancelRedesign();
					CloseWithCallback(null);
				});
			}
		}
		else
		{
			CloseWithCallback(callback);
		}
	}

	public void CloseWithCallback(Util.VoidCallback callback)
	{
		// FinalizeDesign runs before the slide-out on every exit path. Scene controls return, and
		// callback runs, only after the 0.33 second close finishes.
		mansionDisplay.FinalizeDesign();
		mansionCostWindow.Hide();
		MenuManager.CloseWithOverlay(base.gameObject, menu.gameObject, menu, basePos - new Vector2(250f, 0f), delegate
		{
			LocalMapScene.instance.sceneControls.disableControls = false;
			if (callback != null)
			{
				callback();
			}
		}, 0.33f);
	}

	private void Update()
	{
		// Holding R1 or R2 scrolls continuously while the menu accepts input; R1 wins if both are
		// held.
		if (menu.interactable)
		{
			if (inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
			{
				ScrollGamepad(-1f);
			}
			else if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
			{
				ScrollGamepad(1f);
			}
		}
	}

	public void ScrollDown(float amount = 0.1f)
	{
		// Steps toward the bottom (0) by amount, clamped. ScrollUp steps toward the top (1). Both
		// force x to 0.
		scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Max(0f, scrollableRect.normalizedPosition.y - amount));
	}

	public void ScrollUp(float amount = 0.1f)
	{
		scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Min(1f, scrollableRect.normalizedPosition.y + amount));
	}

	private Vector2 getLinepos(int lineIdx)
	{
		return new Vector2(0f, -30 * lineIdx - 1);
	}

	private void Refresh()
	{
		// The selection indicator lives inside listContainer, so it is lifted out first; otherwise
		// ReturnAllChildren would return it to the pool along with the buttons.
		menu.selectionIndicator.transform.SetParent(base.transform);
		Util.ReturnAllChildren(listContainer);
		menu.selectionIndicator.transform.SetParent(listContainer);
		float listHeight = 0f;
		menu.ClearButtons();
		GameSession activeSession = Profile.getInstance().activeSession;
		int buttonSlot = 0;
		int sectionCount = 0;
		int rowCount = 0;
		// Each completed row costs 27 units, and each section costs 44 for its header plus 27
		// more. With a first group of 7 tiles, buttons sit at y -44 and -71 with x 25, 61, 97,
		// 133, 169. That group ends with rowCount 2, so the next header goes to -(2+1)*27 - 44 =
		// -125 and its tiles to -169.
		foreach (KeyValuePair<string, Dictionary<int, MansionTileImage>> tileGroup in tileGroups)
		{
			int sectionRows = 0;
			GameObject gameObject = ColdwildPoolManager.Create(sectionPrefab, Vector3.zero, Quaternion.identity);
			gameObject.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(tileGroup.Key);
			gameObject.transform.SetParent(listContainer);
			gameObject.transform.localScale = Vector3.one;
			RectTransform rectTransform = gameObject.transform as RectTransform;
			rectTransform.anchoredPosition = new Vector2(0f, -(rowCount + sectionCount) * 27 - 44 * sectionCount);
			foreach (KeyValuePair<int, MansionTileImage> tilePair in tileGroup.Value)
			{
				GameObject tileButtonObject = ColdwildPoolManager.Create(tileButtonPrefab, Vector3.zero, Quaternion.identity);
				tileButtonObject.transform.SetParent(listContainer);
				tileButtonObject.transform.localScale = Vector3.one;
				tileButtonObject.GetComponent<Image>().sprite = tilePair.Value.tileSprite;
				(tileButtonObject.transform as RectTransform).anchoredPosition = new Vector2(25 + 36 * (buttonSlot % 5), -(rowCount + sectionCount) * 27 - 44 * (sectionCount + 1));
				Button tileButton = tileButtonObject.GetComponent<Button>();
				// buttonSlot / 5 is the gamepad row, so gamepad navigation follows the same
				// five-column grid as the layout.
				menu.Add(tileButton, buttonSlot / 5);
				buttonSlot++;
				// sectionRows counts a row when a button opens it (slot % 5 == 1 after the
				// increment) or carries newLine. rowCount advances when a row fills or on newLine.
				// A newLine tile then pushes buttonSlot to the next multiple of 5, so the next
				// tile starts at column 0.
				if (buttonSlot % 5 == 1 || tilePair.Value.newLine)
				{
					sectionRows++;
				}
				if (buttonSlot % 5 == 0 || tilePair.Value.newLine)
				{
					rowCount++;
				}
				// Buttons come from a pool and are reused. onClick is replaced with a fresh event
				// and the trigger list is cleared rather than appended to, so each button keeps
				// one handler.
				Button.ButtonClickedEvent buttonClickedEvent = new Button.ButtonClickedEvent();
				buttonClickedEvent.AddListener(delegate
				{
					// Clicking a tile hides the palette and hands the tile id, sprite and layer to
					// MansionDisplay, with Refocus as the way back.
					menu.MenuDisable(true);
					HideOverlay();
					eraserButton.image.sprite = eraserUp;
					mansionDisplay.StartDesign(tilePair.Key, tilePair.Value.tileSprite, currentStage, Refocus, ShowMansionCosts);
				});
				tileButton.onClick = buttonClickedEvent;
				EventTrigger eventTrigger = tileButton.GetComponent<EventTrigger>();
				Util.VoidCallback callback = delegate
				{
					blockPriceHint.Init(TranslationHandler.Translate("mansion_block_cost"), tilePair.Value.costs);
					ShowPart(tilePair.Value.tileSprite);
				};
				eventTrigger.triggers.Clear();
				// Select covers gamepad focus and PointerEnter covers mouse hover; both show the
				// tile's cost and preview.
				Util.AddEventTriggerListener(eventTrigger, EventTriggerType.Select, callback);
				Util.AddEventTriggerListener(eventTrigger, EventTriggerType.PointerEnter, callback);
				if (tilePair.Value.newLine)
				{
					buttonSlot += 5 - buttonSlot % 5;
				}
			}
			// Section height is 44 for the header, 27 per counted row and 14 padding. Seven tiles
			// in two rows give 44 + 54 + 14 = 112.
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, 44 + sectionRows * 27 + 14);
			listHeight += rectTransform.sizeDelta.y;
			sectionCount++;
			// A partly filled last row is closed, so the next group starts at column 0 on a new
			// gamepad row.
			if (buttonSlot % 5 != 0)
			{
				buttonSlot += 5 - buttonSlot % 5;
				rowCount++;
			}
		}
		// Only the height beyond the visible baseHeight is written to sizeDelta, and adjustable
		// records whether there is anything to scroll.
		if (listHeight > baseHeight)
		{
			adjustable = true;
			listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, listHeight - baseHeight);
		}
		else
		{
			adjustable = false;
			listContainer.sizeDelta = new Vector2(listContainer.sizeDelta.x, 0f);
		}
		// Each rebuild scrolls back to the top. The indicator is then moved last so it draws above
		// the new buttons.
		scrollableRect.normalizedPosition = new Vector2(0f, 1f);
		menu.selectionIndicator.transform.SetAsLastSibling();
	}

	public void ScrollGamepad(float scrollDir)
	{
		// Moves by 0.5 per second against scrollDir, clamped to 0..1 where 1 is the top, so R1's
		// -1 scrolls up. At 60 fps a frame moves about 0.0083, and a full sweep takes two seconds.
		float scrollPosition = scrollableRect.normalizedPosition.y - 0.5f * Time.deltaTime * scrollDir;
		if (scrollPosition < 0f)
		{
			scrollPosition = 0f;
		}
		else if (scrollPosition > 1f)
		{
			scrollPosition = 1f;
		}
		scrollableRect.normalizedPosition = new Vector2(0f, scrollPosition);
	}

	public void Refocus()
	{
		// Callback given to MansionDisplay for returning from placing or erasing. It resets the
		// eraser icon and re-enables and reopens the menu; FadeOutBg gets 0.5 here where
		// HideOverlay passes 0.
		eraserButton.image.sprite = eraserUp;
		menu.MenuEnable(true);
		MenuManager.AttemptOpen(menu);
		FadeUtil.FadeOutBg(base.gameObject, 0.25f, 0.5f, 0f);
	}

	public void AdjustElement()
	{
		if (adjustable)
		{
			menu.ScrollwithButtonPress(scrollableRect, listContainer);
		}
	}

	public void EnableDeleteMode()
	{
		// Starts erasing unless design mode is already on with the removal cursor, so pressing the
		// eraser again does not restart removal.
		if (!mansionDisplay.designEnabled || mansionDisplay.getCurrentCursorMode() != MansionDisplay.CURSOR_MODE.REMOVAL)
		{
			eraserButton.image.sprite = eraserDown;
			menu.MenuDisable(true);
			HideOverlay();
			mansionDisplay.StartRemoval(currentStage, Refocus, ShowMansionCosts);
		}
	}

	public void ShowPart(Sprite sprite)
	{
		activePartTarget.sprite = sprite;
		// Starts at 3x the sprite size. If twice that exceeds 100 on either axis, it drops to 2x
		// and then halves until both sides are at most 50. A 16x16 sprite stays 48x48; a 40x40
		// sprite goes 120, then 80, then 40.
		float width = sprite.rect.width * 3f;
		float height = sprite.rect.height * 3f;
		bool scaledDown = false;
		while (width * 2f > 100f || height * 2f > 100f)
		{
			if (!scaledDown)
			{
				width = sprite.rect.width * 2f;
				height = sprite.rect.height * 2f;
				scaledDown = true;
			}
			else
			{
				width /= 2f;
				height /= 2f;
			}
		}

		activePartTarget.rectTransform.sizeDelta = new Vector2(width, height);
		activePartTarget.preserveAspect = true;
	}
}
