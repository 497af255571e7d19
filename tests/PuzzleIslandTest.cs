using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The island view at the map's special buildings (goals and puzzles), loaded by the start's builder.</summary>
public abstract class PuzzleIslandTest : IslandTest
{
	/// <summary>The ship at the first island holding the building; returns its tile.</summary>
	protected static IslandTileStruct At(string building) => Dock(Session.currentMap.getIslandsWithBuilding(building)[0], false).GetFirstTileWithType(building);

	/// <summary>The building's own behaviour on its object in the island view.</summary>
	protected static T On<T>(IslandTileStruct tile) where T : Component => Scene.islandRenderer.islandList[tile.tileId].GetComponent<T>();

	/// <summary>The player presses Confirm until the dialog or sheet is gone (a dialog's first press shows all its text).</summary>
	protected void Dismiss(Component shown)
	{
		// There are at most five presses, so a sheet that never closes cannot hang the run. The
		// five frames before each press let the shown text settle.
		for (int i = 0; i < 5 && shown.gameObject.activeSelf; i++)
		{
			Play(5);
			Key("confirm");
		}
		Play(30);
	}

	/// <summary>The player clicks the minigame's note buttons, each once they are back (they slide down while the carrot sings or a tree grows).</summary>
	protected void PlayNotes(IEnumerable<int> notes)
	{
		RectTransform buttons = (RectTransform)CarrotMinigameMenu.carrotMenu.choiceMenu.transform;
		foreach (int note in notes)
		{
			// -500 is the slid-down position. A click before the buttons leave it would land while
			// they are hidden.
			PlayUntil(() => buttons.anchoredPosition.y != -500f);
			CarrotMinigameMenu.carrotMenu.buttons[note].onClick.Invoke();
			Play(5);
		}
	}
}
