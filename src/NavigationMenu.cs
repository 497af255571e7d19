/*
 * Builds one pooled button line per building of the current island and opens the menu with a
 * slide. On a choice it closes the menu and then pans the camera onto that building. Show must run
 * before Close, since Close reactivates the navigation button handed to Show.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// Quick navigation on the island: lists the island's buildings, choosing one moves the camera onto it
public class NavigationMenu : MonoBehaviour
{
	public GamepadMultiRowMenu menu;
	public RectTransform listContainer;
	public GameObject buildingLinePrefab;
	public float lineHeight = 30f;

	private IslandRenderer islandRenderer;
	private GameObject navBtn;
	private bool basePosSet;
	private Vector2 basePos;

	public void Show(IslandRenderer _islandRenderer, GameObject _navBtn)
	{
		MusicHolder.instance.PlayButtonConfirm();
		islandRenderer = _islandRenderer;
		navBtn = _navBtn;
		// The anchored position is captured only on the first Show. Later slides therefore start
		// and end relative to the original spot, even if an animation moved the menu.
		if (!basePosSet)
		{
			basePosSet = true;
			basePos = (menu.transform as RectTransform).anchoredPosition;
		}
		Refresh();
		MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate ()
		{
			menu.RefreshIndicator();
		}, basePos, true, true, false);
	}

	public void Close()
	{
		Close(null);
	}

	public void Close(Util.VoidCallback callback)
	{
		MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, basePos - new Vector2(250, 0), delegate ()
		{
			navBtn.SetActive(true);
			if (callback != null)
			{
				callback();
			}
		}, 0.33f, true, true);
	}

	private void Refresh()
	{
		Util.ReturnAllChildren(listContainer);
		menu.ClearButtons(false, false);
		GameSession session = Profile.getInstance().activeSession;
		IslandMapStruct island = session.currentMap.islands[session.islandId];
		// Lines stop at the shorter of the tile list and the rendered list, so each line has a
		// rendered object to move to. With lineHeight 30, the fourth line sits at y -90.
		for (int i = 0; i < island.tiles.Count && i < islandRenderer.islandList.Count; i++)
		{
			GameObject line = ColdwildPoolManager.Create(buildingLinePrefab, Vector3.zero, Quaternion.identity);
			line.transform.SetParent(listContainer);
			line.transform.localScale = Vector3.one;
			(line.transform as RectTransform).anchoredPosition = new Vector2(0f, -lineHeight * i);
			line.GetComponentInChildren<TextMeshProUGUI>(true).text = BuildingProcessor.FormatTitle(island.tiles[i]);
			Button lineButton = line.GetComponent<Button>();
			menu.Add(lineButton, i);
			// A per-iteration copy, because the loop's i is shared by all closures and would be
			// past the end by the time a line is clicked.
			int tileIdx = i;
			// A fresh event replaces the line's listeners, so a pooled line reused here keeps no
			// handler from an earlier list.
			Button.ButtonClickedEvent buttonEvent = new Button.ButtonClickedEvent();
			buttonEvent.AddListener(delegate ()
			{
				Close(delegate ()
				{
					Transform cam = Camera.main.transform;
					// Runs only after the closing slide finishes. Only x changes, clamped to the
					// range 0 to rightBorder.
					cam.position = new Vector3(Mathf.Clamp(islandRenderer.islandList[tileIdx].transform.position.x, 0f, islandRenderer.rightBorder), cam.position.y, cam.position.z);
				});
			});
			lineButton.onClick = buttonEvent;
		}
	}
}
