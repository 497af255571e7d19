/*
 * Shows an overlay of map filters that slides in from 1024 units left of the menu's first recorded
 * position. Each filter button forwards its choice to the MapQuickNavMenu given to Show and then
 * slides the overlay back out, so Show must run before any Select method.
 */
using UnityEngine;

public class MapFilterMenu : MonoBehaviour
{
	public GamepadMultiRowMenu menu;

	private MapQuickNavMenu navMenu;

	private Vector2 basePos;

	private bool basePosSet;

	public void Show(MapQuickNavMenu _navMenu)
	{
		MusicHolder.instance.PlayButtonConfirm();
		navMenu = _navMenu;
		menu.selectionIndicator.transform.localScale = Vector3.zero;
		if (!basePosSet)
		{
			basePosSet = true;
			basePos = (menu.transform as RectTransform).anchoredPosition;
		}

		// The selection indicator stays hidden during the slide and is shown and repositioned once
		// the open animation ends.
		MenuManager.OpenWithOverlay(base.gameObject, menu.gameObject, menu, basePos - new Vector2(1024f, 0f), delegate
		{
			menu.selectionIndicator.transform.localScale = Vector3.one;
			menu.RefreshIndicator();
		}, basePos, true, true, false);
	}

	public void ButtonHovered(int x, int y)
	{
	}

	public void SelectBuildingFilter(string filter)
	{
		navMenu.FilterByBuilding(filter);
		Close();
	}

	public void SelectFilterYours()
	{
		navMenu.FilterOwnership(IslandMapStruct.Ownership.ByPlayer);
		Close();
	}

	public void SelectFilterPurchasable()
	{
		navMenu.FilterOwnership(IslandMapStruct.Ownership.Purchasable);
		Close();
	}

	public void SelectFilterSpecials()
	{
		navMenu.FilterBySpecials();
		Close();
	}

	public void SelectFilterCities()
	{
		navMenu.FilterByCities();
		Close();
	}

	public void Close()
	{
		MenuManager.CloseWithOverlay(base.gameObject, menu.gameObject, menu, basePos - new Vector2(1024f, 0f), delegate
		{
		});
	}
}
