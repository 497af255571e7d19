/*
 * Runs the modal container screens for market trades, trade post exchanges, purchases from a
 * seller, storage transfers, donations and caravan swaps. Each Open method saves the containers
 * and callbacks it needs in fields, spawns pooled windows through OpenContainer, dims the scene
 * with the overlay, and wires gamepad border events so that leaving one window's edge opens its
 * neighbour. Pressing a slot moves a stack between containers; in priced modes the move is also
 * recorded in a TradePendingContainer, and hovering shows price hints. The matching Confirm,
 * Cancel or Close method reads the saved fields, settles money, sends each window back to the pool
 * and fires the saved callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// One screen is open at a time. shipUi and islandUi are reused by every mode, so the Close method
/// for a screen has to run before another screen is opened, or it will act on the newer windows.
/// </summary>
public class ContainerControls : MonoBehaviour {
	/// <summary>
	/// Callback type for the trade post exchange. ConfirmTradeExchange and CancelTradeExchange pass
	/// activeStorage and the session's player ship.
	/// </summary>
	public delegate void OnExchangeConfirmed(TradePost targetStorage, ShipData ship);
	
	/// <summary>
	/// Callback type for the market trade. ConfirmTrade passes the market and the ship; CancelTrade
	/// passes null for both.
	/// </summary>
	public delegate void OnTradeConfirmed(Market targetTradePost, ShipData ship);
	
	/// <summary>
	/// Callback type for purchases. ConfirmBuy and CancelBuy call it with sellerObject and the
	/// session's player ship.
	/// </summary>
	public delegate void OnBuyConfirmed(GameObject parentObject, ShipData ship);

	/// <summary>
	/// Parent of every spawned window. The canvasPos arguments of the Open methods are anchored
	/// positions inside this canvas.
	/// </summary>
	public GameObject mainCanvas;
	/// <summary>
	/// Full-screen image behind the windows. MarkActive fades it and turns on raycastTarget so it
	/// catches pointer input meant for scene UI beneath it. MarkInactive undoes both.
	/// </summary>
	public Image containerOverlay;
	/// <summary>
	/// Optional parent for hover hints. When it is unset, every hover handler falls back to the
	/// effect director's uiEffectHolder.
	/// </summary>
	public RectTransform hintHolder;
	public GameObject normalContainerPrefab;
	public GameObject exchangeContainerPrefab;
	/// <summary>
	/// Its PriceSetter component is opened by PressedXTradeShipContainer when the market gets an
	/// item it did not hold before.
	/// </summary>
	public GamepadMultiRowMenu priceSetter;
	/// <summary>
	/// Header panel above the windows. Every two-window and four-window mode shows and fills it.
	/// ViewSingleStorage leaves it as it is.
	/// </summary>
	public StorageTooltip exchangeInfo;
	public ResourceLoader resourceAssets;
	
	/// <summary>
	/// Ship from the last OpenTrade, OpenTradeExchange or OpenPurchaseExchange. ConfirmTrade passes
	/// it to its callback, and the purchase hover hints check costs against its main container.
	/// </summary>
	private ShipData activeShip;
	
	[HideInInspector]
	public TradePost activeStorage;

	/// <summary>
	/// Ship container changed by the market and storage modes. Their press handlers take stacks
	/// from it or put stacks into it.
	/// </summary>
	private ResourceContainer tradeContainerShip;
	
	[HideInInspector]
	public ResourceContainerUI exchangeContainerUIPlayerBuying;
	
	[HideInInspector]
	public ResourceContainerUI exchangeContainerUIPlayerSelling;
	
	/// <summary>
	/// Left-hand window in every mode, showing the ship hold or the target container. It is the
	/// only window in ViewSingleStorage.
	/// </summary>
	private ResourceContainerUI shipUi;
	
	/// <summary>
	/// Six-slot purchase basket. Each OpenPurchaseExchange replaces it with a new one, so nothing
	/// left from an earlier purchase carries over.
	/// </summary>
	public ResourceContainer exchangeContainer;
	private Market activeTradePost;

	/// <summary>
	/// The container on the other side from tradeContainerShip: the market stock, the post's tile
	/// items, or the storage or donation container.
	/// </summary>
	private ResourceContainer tradeContainerIsland;

	/// <summary>
	/// Right-hand window in the two-window modes. It is also the post's stock window in the trade
	/// post exchange and the seller's window in a purchase.
	/// </summary>
	private ResourceContainerUI islandUi;
	
	/// <summary>
	/// Seller given to OpenPurchaseExchange. Coins fly from the gold panel to it on purchase, and
	/// both purchase callbacks receive it.
	/// </summary>
	private GameObject sellerObject;

	
	private OnTradeConfirmed tradeConfirmedCallback;
	private OnTradeConfirmed tradeCancelledCallback;
	
	private OnBuyConfirmed buyConfirmedCallback;
	private OnBuyConfirmed sellConfirmedCallback;

	private OnExchangeConfirmed exchangeConfirmedCallback;
	private OnExchangeConfirmed exchangeCancelledCallback;

	/// <summary>
	/// Tile for the caravan and merchant modes. Its price ratio sets caravan hover prices, and
	/// those modes build windows only when it is not null.
	/// </summary>
	private TradePostTileStruct caravanTileStruct;
	
	/// <summary>
	/// Called by CloseCaravanExchange after the windows are pooled. All three caravan and infinite
	/// exchange openers set it.
	/// </summary>
	private Util.VoidCallback caravanActionDoneCallback;

	private Util.VoidCallback storageDoneCallback;

	private OnBuyConfirmed buyConfirmCb;

	private OnBuyConfirmed buyCancelCb;
	
	private Util.VoidCallback storageClosedCallback;

	/// <summary>
	/// Item costs for the purchase screen, keyed by item. The first record's amount serves as the
	/// unit gold price. An item with more than one record gets the multi-cost hint instead. Every
	/// item the seller offers needs an entry here.
	/// </summary>
	public Dictionary<string, ResourceCostHint.ResourceCostRecord[]> activePriceLookup;

	/// <summary>
	/// Takes a window from the pool, parents it to the canvas, places it, initialises it with the
	/// container, the session's marked items and the given handlers, and opens its menu. Right
	/// click is always bound to OnRightClick. Border callbacks are cleared, so callers install
	/// their own navigation afterwards. Null handlers are passed through unchanged; for example,
	/// ViewSingleStorage passes null for the press handler.
	/// </summary>
	private ResourceContainerUI OpenContainer(string header, ResourceContainer container, Vector3 canvasPos,
		ResourceContainerUI.ResourceContainerAction onClick, ResourceContainerUI.ResourceContainerAction onHover,
		ResourceContainerUI.NormalButtonCallback _confirm, ResourceContainerUI.NormalButtonCallback _move,
		ResourceContainerUI.NormalButtonCallback _cancel, GameObject containerPrefab, bool enableButtons,
		int maxW = -1, bool hideText = false) {
		
		var cont = ColdwildPoolManager.Create(containerPrefab, this.transform.position, Quaternion.identity);
		// The window is parented before anchoredPosition is set, because anchoredPosition is
		// measured against the new parent.
		cont.transform.SetParent(mainCanvas.transform);
		
		(cont.transform as RectTransform).anchoredPosition = canvasPos;
		var ui = cont.GetComponent<ResourceContainerUI>();
		
		ui.Init(header, container, resourceAssets, Profile.getInstance().activeSession.markedItems, maxW, 
			onClick, new ResourceContainerUI.ResourceContainerAction(OnRightClick), onHover, _confirm, 
			_cancel, _move, enableButtons, false, hideText);
		ui.containerMenu.ClearBorderCallbacks();
		MenuManager.AttemptOpen(ui.containerMenu);

		return ui;
	}

	/// <summary>
	/// Calls AttemptOpen with the true flag on the window's menu and then closes it. It does not
	/// pool the object, so every caller follows it with ColdwildPoolManager.Return on the same
	/// window.
	/// </summary>
	public void CloseContainer(ResourceContainerUI rcui) {
		MenuManager.AttemptOpen(rcui.containerMenu, true);
		MenuManager.AttemptClose(rcui.containerMenu);
	}


	/// <summary>
	/// Opens the market: the market's stock on the right with confirm and cancel enabled, and the
	/// ship hold on the left, six wide, with buttons off. A press moves the stack straight across
	/// and no gold changes hands here. Giving the market an item it lacks opens the price setter.
	/// The callbacks are saved last and read by ConfirmTrade and CancelTrade.
	/// </summary>
	public void OpenTrade(ShipData ship, Vector3 shipCanvasPos, Market tradePost, Vector3 tradeCanvasPos, OnTradeConfirmed _tradeConfirmedCb, OnTradeConfirmed _tradeCancelledCb) {
		activeShip = ship;
		var shipC = ship.mainShipContainer;
		tradeContainerShip = shipC;
		activeTradePost = tradePost;
		tradeContainerIsland = tradePost.resourceContainer;

		islandUi = OpenContainer(TranslationHandler.Translate("items_to_sell"), tradeContainerIsland, tradeCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXTradeIslandContainer),
			new ResourceContainerUI.ResourceContainerAction(OnMarketSoldItemHover), new ResourceContainerUI.NormalButtonCallback(ConfirmTrade),
			null, new ResourceContainerUI.NormalButtonCallback(CancelTrade), normalContainerPrefab, true);
		
		shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), shipC, shipCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXTradeShipContainer),
			new ResourceContainerUI.ResourceContainerAction(OnShipMarketHover), new ResourceContainerUI.NormalButtonCallback(ConfirmTrade),
			null, new ResourceContainerUI.NormalButtonCallback(CancelTrade), normalContainerPrefab, false, 6);
		
		// The overlay and header come after both windows exist. The header shows the bazaar texts
		// instead of tax information.
		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		exchangeInfo.Set(TranslationHandler.Translate("bazaar_tooltip"), TranslationHandler.Translate("bazaar_desc"));
		
		// Moving right past the ship window enters the market window, and moving left from the
		// market window returns to the ship.
		shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);

		tradeConfirmedCallback = _tradeConfirmedCb;
		tradeCancelledCallback = _tradeCancelledCb;
	}

	/// <summary>
	/// Fades the overlay with the values 0.5 then 0 and turns on its raycast target. MarkInactive
	/// passes those two values swapped and turns the raycast target off, so calls have to come in
	/// pairs.
	/// </summary>
	void MarkActive() {
		FadeUtil.FadeOutBg(containerOverlay.gameObject, 0.25f, 0.5f, 0f);
		containerOverlay.raycastTarget = true;
	}

	void MarkInactive() {
		FadeUtil.FadeOutBg(containerOverlay.gameObject, 0.25f, 0f, 0.5f);
		containerOverlay.raycastTarget = false;
	}

	/// <summary>
	/// Hint for a ship item during a market trade: the item name, a sell label and a demand bar.
	/// The bar fill is the economy's demand ratio divided by 1.33, so a ratio of 1.33 fills the bar
	/// and 0.665 fills half of it.
	/// </summary>
	public void OnShipMarketHover(ResourceContainerUI container, int slotNum, int amount) {
		EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithDemand, 
			hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
			container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), 
			TranslationHandler.Translate("sell_item"), true, new Vector2(0.5f, 1f),
			container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f))
			.GetComponentInChildren<PriceHintDemand>().demandBarFill.fillAmount = Profile.getInstance().activeSession.economy.GetDemandRatio(container.currentContainer.GetItemAt(slotNum).key) / 1.33f;
	}

	/// <summary>
	/// Shows the market's price for the slot. If the player's average price table has an entry for
	/// the item, a second hint style also prints that average to one decimal, for example 4.25
	/// shows as 4.3.
	/// </summary>
	public void OnMarketSoldItemHover(ResourceContainerUI container, int slotNum, int amount) {
		var firstVisited = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer,
			container.currentContainer.GetItemAt(slotNum).key);
		if (firstVisited == null) {
			EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
				hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
				container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), 
				activeTradePost.GetPrice(slotNum).ToString(), true, new Vector2(0.5f, 1f),
				container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
		}
		else {
			var priceHint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
				hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
				container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), 
				activeTradePost.GetPrice(slotNum).ToString(), true, new Vector2(0.5f, 1f),
				container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f))
				.GetComponentInChildren<PriceHintAvgCosts>();
			
			priceHint.priceLabel.text = firstVisited.averagePrice.ToString("F1");
		}
	}

	/// <summary>
	/// Moves the pressed amount from the market into the ship hold. CanAddItem is checked first; if
	/// the hold cannot take the whole stack, the stack is put back into the market and a toast is
	/// shown, so a stack is never split across both sides.
	/// </summary>
	public void PressedXTradeIslandContainer(ResourceContainerUI container, int slotNum, int amount) {
		var s = tradeContainerIsland.RemoveAt(slotNum, amount);
		if (s != null) {
			var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
			if (tradeContainerShip.CanAddItem(s.key, s.amount, maxStackSize)) {
				tradeContainerShip.Add(s.key, s.amount, maxStackSize);
			}
			else {
				tradeContainerIsland.Add(s.key, s.amount, maxStackSize);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}

	bool assertObjectSelectionExit(GameObject newObject) {
		return false;
	}

	/// <summary>
	/// Moves a ship stack into the market. If the market cannot take the whole stack, it goes back
	/// to the ship with a toast.
	/// </summary>
	public void PressedXTradeShipContainer(ResourceContainerUI container, int slotNum, int amount) {
		var s = tradeContainerShip.RemoveAt(slotNum, amount);
		if (s != null) {
			// Read before the add. After the add, hasItem would be true for every item, and the
			// price setter would never open.
			var alreadyThere = tradeContainerIsland.hasItem(s.key);
			var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
			if (tradeContainerIsland.CanAddItem(s.key, s.amount, maxStackSize)) {
				if (alreadyThere) {
					tradeContainerIsland.Add(s.key, s.amount, maxStackSize);
				}
				else {
					var ar = tradeContainerIsland.Add(s.key, s.amount, maxStackSize);
					// notAdded below the stack size means at least part of the stack landed.
					// ar.firstIndex is then the market slot the new price is set on.
					if (ar.notAdded < s.amount) {
						var b = priceSetter.GetComponent<PriceSetter>();
						var demandRatio = Profile.getInstance().activeSession.economy.GetDemandRatio(s.key);
						// Price range for the setter: base price times demand up to twice that. A
						// base of 10 bronze at demand 1.2 gives a minimum of 12 and a maximum of
						// 24.
						var min = Mathf.RoundToInt(resourceAssets.resourceDictionary[s.key].basePriceBronzeCoins * demandRatio);
						var max = Mathf.RoundToInt(resourceAssets.resourceDictionary[s.key].basePriceBronzeCoins * 2 * demandRatio);
						
						// ConfirmPrice stores the chosen setting on that slot. CancelPrice takes
						// the stack back to the ship, so a new item stays in the market only if it
						// gets a price.
						b.Init(0.5f, min, max, ar.firstIndex, resourceAssets.GetResource(s.key).icon, ConfirmPrice, CancelPrice);
					}
				}
			}
			else {
				tradeContainerShip.Add(s.key, s.amount, maxStackSize);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}

	/// <summary>
	/// Cancel button of the market trade. It moves every item in the market container into the ship
	/// container, then closes and pools both windows, and calls the cancel callback with null for
	/// both arguments.
	/// </summary>
	public void CancelTrade() {
		EffectDirector.activeDirector.HideHint();
		// This runs before the windows are pooled, while shipUi and islandUi still refer to this
		// trade's containers.
		islandUi.currentContainer.MoveItems(shipUi.currentContainer);
		CloseContainer(shipUi);
		ColdwildPoolManager.Return(shipUi.gameObject);
		CloseContainer(islandUi);
		ColdwildPoolManager.Return(islandUi.gameObject);
		
		MarkInactive();
		exchangeInfo.gameObject.SetActive(false);
		
		if (tradeCancelledCallback != null) {
			tradeCancelledCallback(null, null);
		}
	}

	/// <summary>
	/// Confirm button of the market trade. Items stay where the player put them and only the prices
	/// set along the way apply. It closes both windows and passes the market and ship to the
	/// confirm callback.
	/// </summary>
	public void ConfirmTrade() {
		EffectDirector.activeDirector.HideHint();
		
		CloseContainer(shipUi);
		ColdwildPoolManager.Return(shipUi.gameObject);
		CloseContainer(islandUi);
		ColdwildPoolManager.Return(islandUi.gameObject);
		
		MarkInactive();
		exchangeInfo.gameObject.SetActive(false);

		if (tradeConfirmedCallback != null) {
			tradeConfirmedCallback(activeTradePost, activeShip);
		}
	}

	/// <summary>
	/// Price setter confirm: stores the chosen setting on the market slot that
	/// PressedXTradeShipContainer passed as ar.firstIndex.
	/// </summary>
	public void ConfirmPrice(int index, PriceSetter.PriceSetting setting) {
		activeTradePost.SetPrice(index, setting);
	}

	/// <summary>
	/// Price setter cancel: asks the market for 999999 units of that slot and adds what comes out
	/// back to the ship, using the loader's maximum stack size for the key.
	/// </summary>
	public void CancelPrice(int index, PriceSetter.PriceSetting setting) {
		var s = tradeContainerIsland.RemoveAt(index, 999999);
		tradeContainerShip.Add(s.key, s.amount, ResourceLoader.GetMaxStackSize(s.key));
	}
	
	/// <summary>
	/// Builds a new UnityEvent whose one listener opens targetMenu with the true flag. The callers
	/// assign it to a border field, which replaces whatever event that border held before.
	/// </summary>
	private UnityEvent PrepareNavigationEvent(GamepadMultiRowMenu targetMenu) {
		var e = new UnityEvent();
		e.AddListener(() => {
			MenuManager.AttemptOpen(targetMenu, true);
		});
		return e;
	}

	/// <summary>
	/// Opens a two-window caravan swap. The tile and done callback are saved for the hover prices
	/// and for CloseCaravanExchange. Both windows use PressedXStorageContainerCaravan, which moves
	/// a pressed stack to the other window. Only the target window has buttons enabled, with its
	/// move button bound to MoveIfPossibleIslandToShip. hideText is passed to both windows.
	/// </summary>
	public void OpenCaravanExchange(ResourceContainer originalStorage, ResourceContainer targetStorage, Vector3 originalStoragePos,
		Vector3 targetStoragePos, string header_key, TradePostTileStruct _activeStorage, Util.VoidCallback _caravanActionDoneCallback, bool hideText = false) {
		
		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		caravanTileStruct = _activeStorage;
		caravanActionDoneCallback = _caravanActionDoneCallback;
		
		// New windows are built only when a tile is given. The hover handler reads this tile's
		// price ratio.
		if (caravanTileStruct != null) {
			islandUi = OpenContainer(TranslationHandler.Translate("merchant_storage"), originalStorage, originalStoragePos,
				new ResourceContainerUI.ResourceContainerAction(PressedXStorageContainerCaravan),
				new ResourceContainerUI.ResourceContainerAction(OnCaravanTradepostWindowHover), 
				new ResourceContainerUI.NormalButtonCallback(CloseCaravanExchange), null, null, normalContainerPrefab, false, 3, hideText);

			shipUi = OpenContainer(TranslationHandler.Translate(header_key), targetStorage, targetStoragePos,
				new ResourceContainerUI.ResourceContainerAction(PressedXStorageContainerCaravan),
				new ResourceContainerUI.ResourceContainerAction(OnCaravanTradepostWindowHover), 
				new ResourceContainerUI.NormalButtonCallback(CloseCaravanExchange), 
				new ResourceContainerUI.NormalButtonCallback(MoveIfPossibleIslandToShip), null, normalContainerPrefab, true, 5, hideText);
		}

		// Here the target window is on the left side of the source window, so the borders are the
		// mirror image of the market trade.
		shipUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		islandUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(shipUi.containerMenu);

	}
	

	/// <summary>
	/// Like the caravan swap, but a press either deletes or copies instead of moving. The target
	/// window gets func and the source window gets funcB. With shipInfinite false, a press in the
	/// target window deletes the pressed amount there, and a press in the source window adds that
	/// amount to the target without taking it from the source. shipInfinite true swaps the two
	/// roles.
	/// </summary>
	public void OpenInfiniteMerchantExchange(ResourceContainer originalStorage, ResourceContainer targetStorage,
		Vector3 originalStoragePos, Vector3 targetStoragePos, string ship_header_key, string storage_header_key, 
		TradePostTileStruct _activeStorage, Util.VoidCallback _caravanActionDoneCallback, bool shipInfinite = false) {
		
		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		caravanTileStruct = _activeStorage;
		caravanActionDoneCallback = _caravanActionDoneCallback;
		
		if (caravanTileStruct != null) {
			var func = shipInfinite?new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithInfiniteStuff):new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithFiniteStuff);
			var funcB = shipInfinite?new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithFiniteStuff):new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithInfiniteStuff);

			islandUi = OpenContainer(TranslationHandler.Translate(storage_header_key), originalStorage, originalStoragePos,
				funcB,
				new ResourceContainerUI.ResourceContainerAction(OnCaravanTradepostWindowHover), 
				new ResourceContainerUI.NormalButtonCallback(CloseCaravanExchange), null, null, normalContainerPrefab, false, 3);

			shipUi = OpenContainer(TranslationHandler.Translate(ship_header_key), targetStorage, targetStoragePos,  func,
				new ResourceContainerUI.ResourceContainerAction(OnCaravanTradepostWindowHover), 
				new ResourceContainerUI.NormalButtonCallback(CloseCaravanExchange), null, null, normalContainerPrefab, true, 6);
		}

		shipUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		islandUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(shipUi.containerMenu);

	}

	/// <summary>
	/// Same press wiring as the merchant variant, but with no tile and with the plain OnItemHover
	/// hint. With the default targetStorageInfinite true, pressing in the target window copies the
	/// amount into the source window, and pressing in the source window deletes it. This screen
	/// does not set the caravan tile.
	/// </summary>
	public void OpenInfiniteStorageExchange(ResourceContainer originalStorage, ResourceContainer targetStorage, 
		Vector3 originalStoragePos, Vector3 targetStoragePos, 
		string ship_header_key, string storage_header_key, Util.VoidCallback _caravanActionDoneCallback, bool targetStorageInfinite = true) {
		
		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		caravanActionDoneCallback = _caravanActionDoneCallback;
		
		var func = targetStorageInfinite?new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithInfiniteStuff):new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithFiniteStuff);
		var funcB = targetStorageInfinite?new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithFiniteStuff):new ResourceContainerUI.ResourceContainerAction(PressedXInfiniteItemExchangeContainterWithInfiniteStuff);

		islandUi = OpenContainer(TranslationHandler.Translate(storage_header_key), originalStorage, originalStoragePos,
			funcB,
			new ResourceContainerUI.ResourceContainerAction(OnItemHover), 
			new ResourceContainerUI.NormalButtonCallback(CloseCaravanExchange), null, null, normalContainerPrefab, false, 3);

		shipUi = OpenContainer(TranslationHandler.Translate(ship_header_key), targetStorage, targetStoragePos,  func,
			new ResourceContainerUI.ResourceContainerAction(OnItemHover), 
			new ResourceContainerUI.NormalButtonCallback(CloseCaravanExchange), null, null, normalContainerPrefab, true, 5);

		shipUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		islandUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
	}

	/// <summary>
	/// Move button of the caravan swap: bulk-moves the right window's container into the left
	/// window's container through MoveItemsIfPossible.
	/// </summary>
	public void MoveIfPossibleIslandToShip() {
		islandUi.currentContainer.MoveItemsIfPossible(shipUi.currentContainer);
	}

	/// <summary>
	/// Move button of the storage screen. Both storage windows bind it, so pressing it in either
	/// window moves from the ship side to the storage side.
	/// </summary>
	public void MoveIfPossibleShipToIsland() {
		shipUi.currentContainer.MoveItemsIfPossible(islandUi.currentContainer);
	}

	/// <summary>
	/// Single read-only window: null press handler, one cancel button bound to CloseViewStorage,
	/// and OnItemHover for hints. The header panel is left as it is. Only shipUi is opened, and
	/// CloseViewStorage closes only that window.
	/// </summary>
	public void ViewSingleStorage(ResourceContainer storage, Vector3 storagePos, string header, Util.VoidCallback _storageDoneCallback) {
		MarkActive();
		storageDoneCallback = _storageDoneCallback;
		shipUi = OpenContainer(TranslationHandler.Translate(header), storage, storagePos, null,
			new ResourceContainerUI.ResourceContainerAction(OnItemHover), 
			null, null, new ResourceContainerUI.NormalButtonCallback(CloseViewStorage), normalContainerPrefab, true, 6);
	}

	/// <summary>
	/// Opens the four-window trade post screen: the ship hold, the player's selling basket, the
	/// buying basket and the post's stock. Presses only move items into and out of the baskets and
	/// update the pending sum. ConfirmTradeExchange changes gold, stock and experience, and
	/// CloseTradeExchange sends whatever is left in the baskets back to their owners.
	/// </summary>
	public void OpenTradeExchange(ShipData ship, Vector3 shipCanvasPos, TradePost storage, 
		Vector3 exchangeCanvasPos, Vector3 tradeCanvasPos, 
		OnExchangeConfirmed _exchangeConfirmedCallback, OnExchangeConfirmed _exchangeCancelledCallback) {
		
		activeShip = ship;
		var shipC = ship.mainShipContainer;
		tradeContainerShip = shipC;
		activeStorage = storage;
		tradeContainerIsland = storage.tile.tileItems;

		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		// The reduced-tax text appears when the captain's optimization skill is above level 0 or
		// the tile has a discount. The tax ratio is multiplied by 100 for display, so 0.08 shows
		// as 8, next to the tile's base incomeTax.
		if (Profile.getInstance().activeSession.captain.gameSkills.availableSkills[GameSkills.OPTIMIZATION_SKILL_ID].level > 0 || activeStorage.tile.discountLevel > 0)
			exchangeInfo.Set(TranslationHandler.Translate("trade"), string.Format(TranslationHandler.Translate("income_tax_reduced"), activeStorage.tile.getTaxRatio(Profile.getInstance().activeSession) * 100f, storage.tile.incomeTax));
		else
			exchangeInfo.Set(TranslationHandler.Translate("trade"), string.Format(TranslationHandler.Translate("income_tax"), storage.tile.incomeTax));

		exchangeContainerUIPlayerBuying = OpenContainer(TranslationHandler.Translate("items_to_buy"), storage.exchangeContainerPlayerBuying, exchangeCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXPurchaseContainerStoragePurchase),
			new ResourceContainerUI.ResourceContainerAction(OnExchangeWindowHover), 
			new ResourceContainerUI.NormalButtonCallback(ConfirmTradeExchange), null,
			new ResourceContainerUI.NormalButtonCallback(CancelTradeExchange), normalContainerPrefab, false);

		// The selling basket opens below the buying basket. With a buying window height of 100,
		// the offset is 50 + 100 × 2.2 = 270 units down from exchangeCanvasPos.
		exchangeContainerUIPlayerSelling = OpenContainer(TranslationHandler.Translate("items_to_sell"), storage.exchangeContainerPlayerSelling, 
			exchangeCanvasPos - new Vector3(0, 50 + (exchangeContainerUIPlayerBuying.transform as RectTransform).sizeDelta.y * 2.2f, 0),
			new ResourceContainerUI.ResourceContainerAction(PressedXSaleContainerStoragePurchase),
			new ResourceContainerUI.ResourceContainerAction(OnExchangeWindowHover), 
			new ResourceContainerUI.NormalButtonCallback(ConfirmTradeExchange), null,
			new ResourceContainerUI.NormalButtonCallback(CancelTradeExchange), exchangeContainerPrefab, true);

		islandUi = OpenContainer(TranslationHandler.Translate("merchant_storage"), tradeContainerIsland, tradeCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXStorageContainerStoragePurchase), 
			new ResourceContainerUI.ResourceContainerAction(OnSaleWindowHover), 
			new ResourceContainerUI.NormalButtonCallback(ConfirmTradeExchange), 
			null, new ResourceContainerUI.NormalButtonCallback(CancelTradeExchange), exchangeContainerPrefab, false, 3);

		shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), shipC, shipCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXShipContainerStoragePurchase), 
			new ResourceContainerUI.ResourceContainerAction(OnShipExchangeHover), 
			new ResourceContainerUI.NormalButtonCallback(ConfirmTradeExchange), 
			new ResourceContainerUI.NormalButtonCallback(SellAllPossible),
			new ResourceContainerUI.NormalButtonCallback(CancelTradeExchange),
			normalContainerPrefab, true, 6);

		// The stock window's pending display is cleared and then shows the post's remaining money.
		islandUi.GetComponent<TradePendingContainer>().Clear();
		islandUi.GetComponent<TradePendingContainer>().SetValDisplay(activeStorage.tile.moneyleft);

		// All four border sets are cleared, and then the grid is wired: ship right to buying; both
		// baskets left to ship and right to stock; buying down to selling and selling up to
		// buying; stock left to buying.
		shipUi.containerMenu.ClearBorderCallbacks();
		exchangeContainerUIPlayerSelling.containerMenu.ClearBorderCallbacks();
		exchangeContainerUIPlayerBuying.containerMenu.ClearBorderCallbacks();
		islandUi.containerMenu.ClearBorderCallbacks();
		
		shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
		
		exchangeContainerUIPlayerSelling.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		exchangeContainerUIPlayerSelling.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
		exchangeContainerUIPlayerSelling.containerMenu.onTopBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
		
		exchangeContainerUIPlayerBuying.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		exchangeContainerUIPlayerBuying.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);
		exchangeContainerUIPlayerBuying.containerMenu.onBottomBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerSelling.containerMenu);
		
		islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
		
		// The selling basket's pending container gets the tile's tax ratio. ConfirmTradeExchange
		// reads its sum and item records, and CloseTradeExchange clears it.
		exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Clear();
		exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().SetIncomeTax(activeStorage.tile.getTaxRatio(Profile.getInstance().activeSession));

		exchangeConfirmedCallback = _exchangeConfirmedCallback;
		exchangeCancelledCallback = _exchangeCancelledCallback;
	}

	/// <summary>
	/// Three-window purchase: the ship hold with no press handler, a fresh six-slot basket, and the
	/// seller's items. Prices come from priceLookup instead of a tile, and tax is set to zero.
	/// Presses move items between the seller and the basket only. ConfirmBuy pays and moves the
	/// basket into the hold.
	/// </summary>
	public void OpenPurchaseExchange(ShipData ship, Vector3 shipCanvasPos, ResourceContainer soldItemContainer,
		Dictionary<string, ResourceCostHint.ResourceCostRecord[]> priceLookup, GameObject _sellerObject, 
		Vector3 exchangeCanvasPos, Vector3 tradeCanvasPos, OnBuyConfirmed _buyConfirmCb, OnBuyConfirmed _buyCancelCb) {
		
		activeShip = ship;
		var shipC = ship.mainShipContainer;
		tradeContainerShip = shipC;
		sellerObject = _sellerObject;
		exchangeContainer = new ResourceContainer(6);

		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		exchangeInfo.Set(TranslationHandler.Translate("wisemen_tooltip"), TranslationHandler.Translate("wisemen_trade_desc"));

		exchangeContainerUIPlayerBuying = OpenContainer(TranslationHandler.Translate("items_to_buy"), exchangeContainer, exchangeCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXPurchaseContainer),
			new ResourceContainerUI.ResourceContainerAction(OnPurchaseWindowHover), 
			new ResourceContainerUI.NormalButtonCallback(ConfirmBuy), null,
			new ResourceContainerUI.NormalButtonCallback(CancelBuy), exchangeContainerPrefab, true);

		islandUi = OpenContainer(TranslationHandler.Translate("merchant_storage"), soldItemContainer, tradeCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXBuyContainerStoragePurchase), 
			new ResourceContainerUI.ResourceContainerAction(OnPurchaseSaleWindowHover), 
			new ResourceContainerUI.NormalButtonCallback(ConfirmBuy), 
			null, new ResourceContainerUI.NormalButtonCallback(CancelBuy), normalContainerPrefab, false, 3);

		shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), shipC, shipCanvasPos,
			null, new ResourceContainerUI.ResourceContainerAction(OnItemHover),
			new ResourceContainerUI.NormalButtonCallback(ConfirmBuy), null,
			new ResourceContainerUI.NormalButtonCallback(CancelBuy), normalContainerPrefab, false, 6);

		// Has to be set before any hover or press, because both purchase hovers and both purchase
		// press handlers index it by item key.
		activePriceLookup = priceLookup;

		shipUi.containerMenu.ClearBorderCallbacks();
		exchangeContainerUIPlayerBuying.containerMenu.ClearBorderCallbacks();
		islandUi.containerMenu.ClearBorderCallbacks();
		
		shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
		
		exchangeContainerUIPlayerBuying.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		exchangeContainerUIPlayerBuying.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);

		islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(exchangeContainerUIPlayerBuying.containerMenu);
		
		exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Clear();
		exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().SetIncomeTax(0f);

		buyConfirmCb = _buyConfirmCb;
		buyCancelCb = _buyCancelCb;
	}

	/// <summary>
	/// Sell-all button. It walks the ship slots from the end toward the start. Each item the post
	/// buys, meaning its price ratio is above zero, is added to the selling basket. Only the part
	/// that fitted, amount minus notAdded, is taken from the ship: a stack of 12 with 5 not added
	/// moves 7.
	/// </summary>
	public void SellAllPossible() {
		for (var i = shipUi.currentContainer.currentItems.Count; i >= 0; i--) {
			var s = shipUi.currentContainer.GetItemAt(i);
			if (s != null && activeStorage.tile.GetPriceRatio(s.key) > 0f) {
				var amount = s.amount;
				var added = exchangeContainerUIPlayerSelling.currentContainer.Add(s.key, amount, 
					ResourceLoader.GetMaxStackSize(s.key));
				shipUi.currentContainer.RemoveAt(i, amount - added.notAdded);
				Debug.Log("Items added?" + (amount - added.notAdded));
				// The pending container records the moved count at the tile's price only when at
				// least one unit fitted.
				if (added.notAdded != amount) {
					Debug.Log("Adding to trade pending container " + (amount - added.notAdded) + " items with price " + activeStorage.tile.getPrice(s.key));
					exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Add(s.key, amount - added.notAdded, activeStorage.tile.getPrice(s.key));
				}
			}
		}
	}

	/// <summary>
	/// For items the post buys, shows the amount argument times the tile price, so 3 units at 7
	/// read 21. If a purchase price is on record, it adds that average. Items with a price ratio of
	/// zero or less get the cannot-sell hint instead.
	/// </summary>
	public void OnShipExchangeHover(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			if (activeStorage.tile.GetPriceRatio(s.key) > 0f) {
				var firstVisited = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer,
					container.currentContainer.GetItemAt(slotNum).key);
				if (firstVisited == null) {
					EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
						hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
						container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
						(amount * activeStorage.tile.getPrice(s.key)).ToString(), true, new Vector2(0.5f, 1f),
						container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
				}
				else {
					var priceHint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
						hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
						container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
						(amount * activeStorage.tile.getPrice(s.key)).ToString(), true, new Vector2(0.5f, 1f),
						container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f))
						.GetComponentInChildren<PriceHintAvgCosts>();
				
					priceHint.priceLabel.text = firstVisited.averagePrice.ToString("F1");
				}
			}
			else {
				EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(container.currentContainer.GetItemAt(slotNum).key), 
					TranslationHandler.Translate("cant_sell_here"), true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
			}
		}
	}

	/// <summary>
	/// Basket hover in a purchase. Multi-cost items show their cost records multiplied by the stack
	/// size and checked against the session's resources and the ship container. Single-cost items
	/// show the name with the count and stack × unit, so 4 at 15 shows 60.
	/// </summary>
	public void OnPurchaseWindowHover(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			if (activePriceLookup[s.key].Length > 1) {
				EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
					String.Empty, true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f))
					.GetComponentInChildren<ResourceCostHint>().Init(
						TranslationHandler.Translate(s.key),
						String.Empty, ResourceCostHint.MultiplyCosts(activePriceLookup[s.key], s.amount),
						Profile.getInstance().activeSession.resources, activeShip.mainShipContainer);
			}
			else {
				EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key) + " (" + s.amount + ")", 
					(s.amount * activePriceLookup[s.key][0].amount).ToString(), true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
			}
		}
	}	
	
	/// <summary>
	/// Seller-side hover shows unit costs, not totals: the records unchanged, or the first record's
	/// amount with no count in the title.
	/// </summary>
	public void OnPurchaseSaleWindowHover(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			if (activePriceLookup[s.key].Length > 1) {
				EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
					String.Empty, true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f))
					.GetComponentInChildren<ResourceCostHint>().Init(
						TranslationHandler.Translate(s.key),
						String.Empty, activePriceLookup[s.key],
						Profile.getInstance().activeSession.resources, activeShip.mainShipContainer);
			}
			else {
				EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
					activePriceLookup[s.key][0].amount.ToString(), true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
			}
		}
	}

	/// <summary>
	/// Two-window transfer between a ship container and a storage, with no money involved. Presses
	/// move stacks across and refuse stacks that do not fit whole. Both move buttons call
	/// MoveIfPossibleShipToIsland. Only the storage window has buttons enabled, eight wide.
	/// CloseStorage calls the saved callback.
	/// </summary>
	public void OpenStorageExchange(ResourceContainer shipContainer, Vector3 shipCanvasPos,
		Vector3 storageCanvasPos, ResourceContainer storage, Util.VoidCallback _storageClosed) {
		
		tradeContainerShip = shipContainer;
		tradeContainerIsland = storage;

		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		exchangeInfo.Set(TranslationHandler.Translate("storage_tooltip"), TranslationHandler.Translate("storage_desc"));

		shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), shipContainer, shipCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXShipContainerStorageExchange),
			new ResourceContainerUI.ResourceContainerAction(OnItemHover), 
			null, new ResourceContainerUI.NormalButtonCallback(MoveIfPossibleShipToIsland),
			new ResourceContainerUI.NormalButtonCallback(CloseStorage), normalContainerPrefab, false, 6);

		islandUi = OpenContainer(TranslationHandler.Translate("storage_container"), tradeContainerIsland, storageCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXStorageContainerStorageExchange), 
			new ResourceContainerUI.ResourceContainerAction(OnItemHover), 
			null, new ResourceContainerUI.NormalButtonCallback(MoveIfPossibleShipToIsland),
			new ResourceContainerUI.NormalButtonCallback(CloseStorage), normalContainerPrefab, true, 8);

		shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);

		storageClosedCallback = _storageClosed;
	}

	/// <summary>
	/// Uses the same press handlers as the storage screen, so pressing in the donation window gives
	/// items back to the ship. Both windows bind CloseStorage to confirm and have no move or cancel
	/// button. The header text is empty.
	/// </summary>
	public void OpenDonationExchange(ResourceContainer shipContainer, Vector3 shipCanvasPos,
		Vector3 storageCanvasPos, ResourceContainer storage, Util.VoidCallback _storageClosed) {
		
		tradeContainerShip = shipContainer;
		tradeContainerIsland = storage;

		MarkActive();
		exchangeInfo.gameObject.SetActive(true);
		exchangeInfo.Set(TranslationHandler.Translate("donate_goods"), String.Empty);

		shipUi = OpenContainer(TranslationHandler.Translate("ship_storage"), shipContainer, shipCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXShipContainerStorageExchange),
			new ResourceContainerUI.ResourceContainerAction(OnItemHover), 
			new ResourceContainerUI.NormalButtonCallback(CloseStorage), 
			null, null, normalContainerPrefab, false, 6);

		islandUi = OpenContainer(TranslationHandler.Translate("donate_goods"), tradeContainerIsland, storageCanvasPos,
			new ResourceContainerUI.ResourceContainerAction(PressedXStorageContainerStorageExchange), 
			new ResourceContainerUI.ResourceContainerAction(OnItemHover), 
			new ResourceContainerUI.NormalButtonCallback(CloseStorage), 
			null, null, normalContainerPrefab, true, 8);

		shipUi.containerMenu.onRightBorderReached = PrepareNavigationEvent(islandUi.containerMenu);
		islandUi.containerMenu.onLeftBorderReached = PrepareNavigationEvent(shipUi.containerMenu);

		storageClosedCallback = _storageClosed;
	}

	/// <summary>
	/// Basket hover in the trade post exchange. It prices the whole stack with s.amount instead of
	/// the amount argument and puts the count in the title, for example "name (5)". The average
	/// purchase price is added when one is on record.
	/// </summary>
	public void OnExchangeWindowHover(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			var firstVisited = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer,
				container.currentContainer.GetItemAt(slotNum).key);
			if (firstVisited == null) {
				EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key) + " (" + s.amount + ")", 
					(s.amount * activeStorage.tile.getPrice(s.key)).ToString(), true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
			}
			else {
				var priceHint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key) + " (" + s.amount + ")", 
					(s.amount * activeStorage.tile.getPrice(s.key)).ToString(), true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f))
					.GetComponentInChildren<PriceHintAvgCosts>();
				
				priceHint.priceLabel.text = firstVisited.averagePrice.ToString("F1");
			}
		}
	}

	/// <summary>
	/// Plain hover for storage and ship windows. It uses the error hint prefab with a stored-item
	/// title and the translated item name, and shows no price.
	/// </summary>
	public void OnItemHover(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.errorHintPrefab, 
				hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
				container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate("stored_item"), 
				TranslationHandler.Translate(s.key), true, new Vector2(0.5f, 1f),
				container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
		}
	}

	/// <summary>
	/// Price is the base price times the tile ratio, rounded by Mathf.RoundToInt, which rounds
	/// halves to the even integer. A base of 10 at ratio 1.25 gives 12.5, which shows as 12.
	/// </summary>
	public void OnCaravanTradepostWindowHover(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
				hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
				container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
				Mathf.RoundToInt(ResourceLoader.activeLoader.resourceDictionary[s.key].basePriceBronzeCoins * caravanTileStruct.GetPriceRatio(s.key)).ToString(),
				true, new Vector2(0.5f, 1f), container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
		}
	}

	/// <summary>
	/// Hover for the post's stock: the amount argument times the tile price, plus the player's
	/// average purchase price when one is on record.
	/// </summary>
	public void OnSaleWindowHover(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			var firstVisited = Economy.GetAveragePurchasePrice(Profile.getInstance().activeSession.economy.averagePricingTablePlayer,
				container.currentContainer.GetItemAt(slotNum).key);
			if (firstVisited == null) {
				EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefab, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
					(amount * activeStorage.tile.getPrice(s.key)).ToString(), true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f));
			}
			else {
				var priceHint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.priceHintPrefabWithAverageCosts, 
					hintHolder != null ? hintHolder : EffectDirector.activeDirector.uiEffectHolder.transform as RectTransform,
					container.GetSlotButtonPosition(slotNum), TranslationHandler.Translate(s.key), 
					(amount * activeStorage.tile.getPrice(s.key)).ToString(), true, new Vector2(0.5f, 1f),
					container.GetButtonObject(slotNum).transform as RectTransform, new Vector2(0.5f, -2.5f))
					.GetComponentInChildren<PriceHintAvgCosts>();
				
				priceHint.priceLabel.text = firstVisited.averagePrice.ToString("F1");
			}
		}
	}

	/// <summary>
	/// Cancel button of the trade post exchange. The cancel callback runs first; then
	/// CloseTradeExchange returns both baskets to the ship and the stock. The callback is called
	/// without a null check, so OpenTradeExchange must have been given one.
	/// </summary>
	public void CancelTradeExchange() {
		MusicHolder.instance.PlayButtonCancel();
		exchangeCancelledCallback(activeStorage, Profile.getInstance().activeSession.getPlayerShip());
		CloseTradeExchange();
	}

	/// <summary>
	/// Close for the storage and donation screens. The saved callback runs before the overlay fades
	/// and the windows are pooled.
	/// </summary>
	public void CloseStorage() {
		if (storageClosedCallback != null)
			storageClosedCallback();

		MarkInactive();
		exchangeInfo.gameObject.SetActive(false);
		EffectDirector.activeDirector.HideHint();
		CloseContainer(shipUi);
		ColdwildPoolManager.Return(shipUi.gameObject);
		CloseContainer(islandUi);
		ColdwildPoolManager.Return(islandUi.gameObject);
	}
	
	/// <summary>
	/// Close for the caravan and infinite exchanges. Unlike CloseStorage, it calls the done
	/// callback only after both windows are back in the pool.
	/// </summary>
	public void CloseCaravanExchange() {
		MarkInactive();
		exchangeInfo.gameObject.SetActive(false);
		EffectDirector.activeDirector.HideHint();
		CloseContainer(shipUi);
		ColdwildPoolManager.Return(shipUi.gameObject);
		CloseContainer(islandUi);
		ColdwildPoolManager.Return(islandUi.gameObject);

		if (caravanActionDoneCallback != null) {
			caravanActionDoneCallback();
		}
	}

	/// <summary>
	/// Close for the single storage view. Only shipUi is closed, matching the one window
	/// ViewSingleStorage opened. The header panel is not touched.
	/// </summary>
	public void CloseViewStorage() {
		MarkInactive();
		EffectDirector.activeDirector.HideHint();
		
		CloseContainer(shipUi);
		ColdwildPoolManager.Return(shipUi.gameObject);
		
		if (storageDoneCallback != null) {
			storageDoneCallback();
		}
	}

	/// <summary>
	/// Items left in the purchase basket go back to the seller's container, and the basket's
	/// pending sum is cleared. After a paid ConfirmBuy the basket has already been moved into the
	/// hold. The tutorial check runs last.
	/// </summary>
	public void ClosePurchaseExchange() {
		EffectDirector.activeDirector.HideHint();
		exchangeInfo.gameObject.SetActive(false);
		MarkInactive();
		
		exchangeContainerUIPlayerBuying.currentContainer.MoveItems(islandUi.currentContainer);
		
		exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Clear();
		
		CloseContainer(shipUi);
		ColdwildPoolManager.Return(shipUi.gameObject);
		CloseContainer(islandUi);
		ColdwildPoolManager.Return(islandUi.gameObject);
		CloseContainer(exchangeContainerUIPlayerBuying);
		ColdwildPoolManager.Return(exchangeContainerUIPlayerBuying.gameObject);
		
		LocalMapScene.instance.CheckShowTutorial();
	}

	/// <summary>
	/// Puts the selling basket back into the ship and the buying basket back into the stock, clears
	/// the pending sum, and pools all four windows. After a confirm both baskets have already been
	/// emptied, so the moves then do nothing.
	/// </summary>
	public void CloseTradeExchange() {
		EffectDirector.activeDirector.HideHint();
		exchangeInfo.gameObject.SetActive(false);
		MarkInactive();
		
		exchangeContainerUIPlayerSelling.currentContainer.MoveItems(shipUi.currentContainer);
		exchangeContainerUIPlayerBuying.currentContainer.MoveItems(islandUi.currentContainer);
		
		exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Clear();
		
		CloseContainer(shipUi);
		ColdwildPoolManager.Return(shipUi.gameObject);
		CloseContainer(islandUi);
		ColdwildPoolManager.Return(islandUi.gameObject);
		CloseContainer(exchangeContainerUIPlayerBuying);
		ColdwildPoolManager.Return(exchangeContainerUIPlayerBuying.gameObject);
		CloseContainer(exchangeContainerUIPlayerSelling);
		ColdwildPoolManager.Return(exchangeContainerUIPlayerSelling.gameObject);
		
		LocalMapScene.instance.CheckShowTutorial();
	}

	/// <summary>
	/// Shows one floating "+amount" label with the item's icon for each non-empty slot. Each label
	/// is 16 world units above the one before it before conversion to screen space, so the third
	/// item sits 32 units above position.
	/// </summary>
	public void PublishNewItems(ResourceContainer currentContainer, Vector3 position) {
		var rollingOffset = 0;

		for (int i = 0; i < currentContainer.storageCapacity; i++) {
			var si = currentContainer.GetItemAt(i);
			if (si != null && si.amount > 0) {
				EffectDirector.activeDirector.CreateFlyingText("+" + si.amount, 
					ResourceLoader.activeLoader.GetResource(si.key).icon, 
					Camera.main.WorldToScreenPoint(position + new Vector3(0, 16 * rollingOffset)));
				rollingOffset++;
			}
		}
	}

	/// <summary>
	/// Confirm button of the purchase screen. The purchase sound plays before any check. If the
	/// ship cannot take the whole basket, or the pending sum exceeds the player's gold, a toast is
	/// shown and the screen stays open. Otherwise a non-zero sum publishes the items, moves them
	/// into the hold, flies coins to the seller and deducts the sum; the callback and close then
	/// run.
	/// </summary>
	public void ConfirmBuy() {
		TradePendingContainer tc = exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>();
		var profile = Profile.getInstance();

		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound);

		if (!shipUi.currentContainer.CanMoveAllItemsFrom(exchangeContainerUIPlayerBuying.currentContainer)) {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("dont_have_enough_storage_space"));
			return;
		}

		if (tc.sum <= profile.activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)) {
			if (tc.sum != 0) {
				PublishNewItems(exchangeContainerUIPlayerBuying.currentContainer, 
					LocalMapScene.instance.dockingShip.transform.position);
				exchangeContainerUIPlayerBuying.currentContainer.MoveItems(shipUi.currentContainer);
				EffectDirector.activeDirector.FlyUpCoins(EffectDirector.activeDirector.uiGoldPanel, 
					sellerObject, 7, 1f);
				profile.activeSession.resources.ChangeMoneyBy(-tc.sum);
			}

			buyConfirmCb(sellerObject, profile.activeSession.getPlayerShip());
			ClosePurchaseExchange();
		}
		else {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_to_buy_items"));
		}
	}

	public void CancelBuy() {
		MusicHolder.instance.PlayButtonCancel();
		buyCancelCb(sellerObject, Profile.getInstance().activeSession.getPlayerShip());
		ClosePurchaseExchange();
	}

	/// <summary>
	/// Confirm button of the trade post exchange. tc.sum is treated as the net amount the player
	/// owes: a positive sum takes gold from the player, a negative one takes it from the post's
	/// moneyleft. Buying 30 and selling 50 gives a sum of -20: the post needs at least 20, loses
	/// 20, and the player gains 20.
	/// </summary>
	public void ConfirmTradeExchange() {
		TradePendingContainer tc = exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>();
		var profile = Profile.getInstance();

		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound);

		// Only the buying basket moves into the hold, so only its fit is checked.
		if (!shipUi.currentContainer.CanMoveAllItemsFrom(exchangeContainerUIPlayerBuying.currentContainer)) {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("dont_have_enough_storage_space"));
			return;
		}
		
		if (-tc.sum > activeStorage.tile.moneyleft) {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("trade_post_does_not_have_enough_money"));
			return;
		}

		if (tc.sum <= profile.activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD)) {
			// Compared before either basket is emptied. When both baskets hold the same items, no
			// experience and no post growth are given.
			var boughtAndSoldSame = ResourceContainer.AreEqual(exchangeContainerUIPlayerSelling.currentContainer, exchangeContainerUIPlayerBuying.currentContainer);
			
			PublishNewItems(exchangeContainerUIPlayerSelling.currentContainer, activeStorage.transform.position);
			exchangeContainerUIPlayerSelling.currentContainer.MoveItems(islandUi.currentContainer);

			var retrievedDistance = 0;
			var paidRetrieved = 0;

			// For each item sold, paidRetrieved adds its value, and retrievedDistance adds the
			// profit over the player's average purchase price, or the full value if none is
			// recorded. Selling 10 at 6 after buying at 4 adds 60 and 20.
			foreach (var record in tc.itemsSoldByPlayer) {
				var entry = Economy.GetAveragePurchasePrice(profile.activeSession.economy.averagePricingTablePlayer, record.Key);
				paidRetrieved += Mathf.RoundToInt(record.Value.amount * record.Value.averagePrice);
				
				if (entry != null) 
					retrievedDistance += Mathf.RoundToInt(record.Value.amount * (record.Value.averagePrice - entry.averagePrice));
				else 
					retrievedDistance += Mathf.RoundToInt(record.Value.amount * record.Value.averagePrice);
			
				// The sold amount is removed from the player's average price table.
				Economy.ReduceItemAmount(profile.activeSession.economy.averagePricingTablePlayer, record.Key, record.Value.amount);
			}

			// Integer division: a profit of 59 gives 2 experience, and anything under 20 gives
			// none.
			var expGain = retrievedDistance / 20;

			if (expGain > 0 && !boughtAndSoldSame)
				Profile.getInstance().activeSession.captain.captainExp.GainExp(expGain);
			
			PublishNewItems(exchangeContainerUIPlayerBuying.currentContainer, LocalMapScene.instance.dockingShip.transform.position);
			exchangeContainerUIPlayerBuying.currentContainer.MoveItems(shipUi.currentContainer);

			var spent = 0;
			// Each item bought from the post is added to the average price table with its total
			// cost, amount × price rounded.
			foreach (var record in tc.itemsSoldByAI) {
				spent += Mathf.RoundToInt(record.Value.amount * record.Value.averagePrice);
				Economy.AddPurchasedItem(profile.activeSession.economy.averagePricingTablePlayer, record.Key, record.Value.amount, 
					Mathf.RoundToInt(record.Value.amount * record.Value.averagePrice));
			}

			// Trade volume in both directions counts toward the post's growth. The panel shows the
			// level before and after and stays 8 seconds when a new level is reached, 3 otherwise.
			if (spent + paidRetrieved != 0 && !boughtAndSoldSame) {
				var ir = new FactionRelationship.Faction.ReputationIncreaseResult();
				ir.amount = spent + paidRetrieved;
				ir.scoreBefore = activeStorage.tile.tradeMoneySpent;
				ir.scoreAfter = activeStorage.tile.GetMoneyToNextLevel();
				var olt = activeStorage.tile.GetMoneyToNextLevel();
				ir.reachedNewRep = activeStorage.tile.AddMoneySpent(spent + paidRetrieved);
				if (!ir.reachedNewRep)
					ir.scoreAfter = activeStorage.tile.tradeMoneySpent;
				ir.repLevel = new FactionRelationship.Faction.RelationshipLevel("trade_post_growth_faction_name",
					"trade_post_growth_faction_desc", olt);
				
				FactionPanel.activeFactionPanel.Show(TranslationHandler.Translate("trade_post_growth_faction_progress"),
					!ir.reachedNewRep?3f:8f, ir);
			}

			// Coins fly from the post's interaction icon to the gold panel when the post pays, and
			// the other way when the player pays.
			if (tc.sum < 0) {
				EffectDirector.activeDirector.FlyUpCoins(activeStorage.GetComponentInChildren<BuildingInteractionIcon>().gameObject, 
					EffectDirector.activeDirector.uiGoldPanel, 7, 1f);
			}
			else if (tc.sum > 0) {
				if (profile.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.VISIT_MARKET) {
					profile.activeSession.SetStep(GameSession.TUTORIAL_STEP.COMPLETE_QUEST);
				}
				EffectDirector.activeDirector.FlyUpCoins(EffectDirector.activeDirector.uiGoldPanel, 
					activeStorage.GetComponentInChildren<BuildingInteractionIcon>().gameObject, 7, 1f);
			}

			// moneyleft rises when the player pays and falls when the post pays, mirroring the
			// player's gold change below.
			activeStorage.tile.moneyleft += tc.sum;

			if (tc.sum != 0)
				profile.activeSession.resources.ChangeMoneyBy(-tc.sum);
			exchangeConfirmedCallback(activeStorage, profile.activeSession.getPlayerShip());
				
			// The selling tutorial step completes only once the ship holds no res_wood after the
			// trade.
			if (profile.activeSession.tutorialStep == GameSession.TUTORIAL_STEP.TASK_SELL_WAITING && !shipUi.currentContainer.hasItem("res_wood"))
				profile.activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE);
			CloseTradeExchange();
		}
		else {
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("cant_afford_to_buy_items"));
		}
	}

	/// <summary>
	/// Caravan press: moves the pressed amount to the opposite window, with a maximum stack size of
	/// 1 in every add. Whatever does not fit goes back to the source window, and a toast is shown.
	/// </summary>
	public void PressedXStorageContainerCaravan(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		var si = container.currentContainer.RemoveAt(slotNum, amount);
		if (si != null) {
			var ar = container == shipUi
				? islandUi.currentContainer.Add(si.key, si.amount, 1)
				: shipUi.currentContainer.Add(si.key, si.amount, 1);
			if (ar.notAdded > 0) {
				container.currentContainer.Add(si.key, ar.notAdded, 1);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}

	/// <summary>
	/// Deletes the pressed amount from this window. Nothing is added anywhere else.
	/// </summary>
	public void PressedXInfiniteItemExchangeContainterWithFiniteStuff(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		container.currentContainer.RemoveAt(slotNum, amount);
		
	}
	
	/// <summary>
	/// Adds the pressed amount to the opposite window without taking it from this one. An empty
	/// slot or a stack of zero does nothing.
	/// </summary>
	public void PressedXInfiniteItemExchangeContainterWithInfiniteStuff(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		var si = container.currentContainer.GetItemAt(slotNum);
		if (si != null) {
			if (si.amount > 0) {
				if (container == shipUi) {
					islandUi.currentContainer.Add(si.key, amount, ResourceLoader.GetMaxStackSize(si.key));
				}
				else {
					shipUi.currentContainer.Add(si.key, amount, ResourceLoader.GetMaxStackSize(si.key));
				}
			}
		}
	}

	/// <summary>
	/// Seller to purchase basket. The moved stack is recorded in the basket's pending container at
	/// the first cost record's amount, with the same true flag that PressedXPurchaseContainer
	/// passes to Remove.
	/// </summary>
	public void PressedXBuyContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		var s = container.currentContainer.RemoveAt(slotNum, amount);
		if (s != null) {
			var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
			if (exchangeContainerUIPlayerBuying.currentContainer.CanAddItem(s.key, s.amount, maxStackSize)) {
				exchangeContainerUIPlayerBuying.currentContainer.Add(s.key, s.amount, maxStackSize);
				exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Add(s.key, s.amount, activePriceLookup[s.key][0].amount, true);
			}
			else {
				container.currentContainer.Add(s.key, s.amount, maxStackSize);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}
	/// <summary>
	/// Stock to buying basket. The stack is taken from the tile items directly. The pending entry
	/// goes to the selling basket's pending container, which holds the single running sum for the
	/// whole exchange.
	/// </summary>
	public void PressedXStorageContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		var s = activeStorage.tile.tileItems.RemoveAt(slotNum, amount);
		if (s != null) {
			var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
			if (exchangeContainerUIPlayerBuying.currentContainer.CanAddItem(s.key, s.amount, maxStackSize)) {
				exchangeContainerUIPlayerBuying.currentContainer.Add(s.key, s.amount, maxStackSize);
				exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Add(s.key, s.amount, activeStorage.tile.getPrice(s.key), true);
			}
			else {
				activeStorage.tile.tileItems.Add(s.key, s.amount, maxStackSize);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}
	/// <summary>
	/// Ship to selling basket. The post's price ratio is checked before removing, so items it will
	/// not buy stay in the hold. The pending entry is added without the true flag used for
	/// purchases.
	/// </summary>
	public void PressedXShipContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		var s = shipUi.currentContainer.GetItemAt(slotNum);
		if (s != null && activeStorage.tile.GetPriceRatio(s.key) > 0f) {
			s = shipUi.currentContainer.RemoveAt(slotNum, amount);
			if (s != null) {
				var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
				if (exchangeContainerUIPlayerSelling.currentContainer.CanAddItem(s.key, s.amount, maxStackSize)) {
					exchangeContainerUIPlayerSelling.currentContainer.Add(s.key, s.amount, maxStackSize);
					exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Add(s.key, s.amount, activeStorage.tile.getPrice(s.key));
				}
				else {
					shipUi.currentContainer.Add(s.key, s.amount, maxStackSize);
					ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
				}
			}
		}
	}

	/// <summary>
	/// Ship to storage. The slot is read before removing, so an empty slot does nothing. A stack
	/// that does not fit whole goes back to the ship.
	/// </summary>
	public void PressedXShipContainerStorageExchange(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		var s = shipUi.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			s = shipUi.currentContainer.RemoveAt(slotNum, amount);
			if (s != null) {
				var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
				if (tradeContainerIsland.CanAddItem(s.key, s.amount, maxStackSize)) {
					tradeContainerIsland.Add(s.key, s.amount, maxStackSize);
				}
				else {
					shipUi.currentContainer.Add(s.key, s.amount, maxStackSize);
					ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
				}
			}
		}
	}
	
	/// <summary>
	/// Storage to ship, the reverse of the method above, with the same rule that a stack must fit
	/// whole.
	/// </summary>
	public void PressedXStorageContainerStorageExchange(ResourceContainerUI container, int slotNum, int amount) {
		if (assertObjectSelectionExit(container.GetSlot(slotNum).gameObject)) {
			return;
		}

		var s = tradeContainerIsland.GetItemAt(slotNum);
		if (s != null) {
			s = tradeContainerIsland.RemoveAt(slotNum, amount);
			if (s != null) {
				var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
				if (shipUi.currentContainer.CanAddItem(s.key, s.amount, maxStackSize)) {
					shipUi.currentContainer.Add(s.key, s.amount, maxStackSize);
				}
				else {
					tradeContainerIsland.Add(s.key, s.amount, maxStackSize);
					ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
				}
			}
		}
	}

	/// <summary>
	/// Buying basket back to the stock. The pending entry is taken out at the current tile price
	/// with the true flag, the same values PressedXStorageContainerStoragePurchase added it with.
	/// </summary>
	public void PressedXPurchaseContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
		var s = exchangeContainerUIPlayerBuying.currentContainer.RemoveAt(slotNum, amount);
		if (s != null) {
			var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
			if (activeStorage.tile.tileItems.CanAddItem(s.key, s.amount, maxStackSize)) {
				activeStorage.tile.tileItems.Add(s.key, s.amount, maxStackSize);
				exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Remove(s.key, s.amount, activeStorage.tile.getPrice(s.key), true);
			}
			else {
				exchangeContainerUIPlayerBuying.currentContainer.Add(s.key, s.amount, maxStackSize);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}
	
	/// <summary>
	/// Purchase basket back to the seller. The pending entry is taken out at the first cost
	/// record's amount.
	/// </summary>
	public void PressedXPurchaseContainer(ResourceContainerUI container, int slotNum, int amount) {
		var s = exchangeContainerUIPlayerBuying.currentContainer.RemoveAt(slotNum, amount);
		if (s != null) {
			var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
			if (islandUi.currentContainer.CanAddItem(s.key, s.amount, maxStackSize)) {
				islandUi.currentContainer.Add(s.key, s.amount, maxStackSize);
				exchangeContainerUIPlayerBuying.GetComponent<TradePendingContainer>().Remove(s.key, s.amount, activePriceLookup[s.key][0].amount, true);
			}
			else {
				exchangeContainerUIPlayerBuying.currentContainer.Add(s.key, s.amount, maxStackSize);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}
	
	/// <summary>
	/// Selling basket back to the ship. The pending entry is taken out at the tile price without
	/// the flag, matching how it was added.
	/// </summary>
	public void PressedXSaleContainerStoragePurchase(ResourceContainerUI container, int slotNum, int amount) {
		var s = exchangeContainerUIPlayerSelling.currentContainer.RemoveAt(slotNum, amount);
		if (s != null) {
			var maxStackSize = resourceAssets.GetResource(s.key).maxStackSize;
			if (shipUi.currentContainer.CanAddItem(s.key, s.amount, maxStackSize)) {
				shipUi.currentContainer.Add(s.key, s.amount, maxStackSize);
				exchangeContainerUIPlayerSelling.GetComponent<TradePendingContainer>().Remove(s.key, s.amount, activeStorage.tile.getPrice(s.key));
			}
			else {
				exchangeContainerUIPlayerSelling.currentContainer.Add(s.key, s.amount, maxStackSize);
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("storage_container_full"));
			}
		}
	}
	
	/// <summary>
	/// Right-click handler bound by OpenContainer for every window. It adds the item's key to the
	/// session's marked items or removes it if already there, then sends a refresh message on the
	/// container UI channel so listeners can redraw. Empty slots are ignored.
	/// </summary>
	public static void OnRightClick(ResourceContainerUI container, int slotNum, int amount) {
		var s = container.currentContainer.GetItemAt(slotNum);
		if (s != null) {
			if (Profile.getInstance().activeSession.markedItems.Contains(s.key)) {
				Profile.getInstance().activeSession.markedItems.Remove(s.key);
			}
			else {
				Profile.getInstance().activeSession.markedItems.Add(s.key);
			}

			SingletonTemplate<ObserverEngine>.instance.SendGameMessage(
				ResourceContainerUI.RC_UI_CHANNEL, new ObserverEngine.ObserverMessage(ResourceContainerUI.RC_UI_REFRESH));
		}
	}
}
