/*
 * Lets the player pick a game mode, a length and whether to replay the tutorial, then starts a
 * game. possibleConditions is a fixed list of win-condition templates. conditionIndex picks one
 * template, and lengthIndex picks an entry from that template's conditionTypes list of (length,
 * value) pairs. OnLeft and OnRight cycle these choices with wraparound, depending on the gamepad
 * menu's row, and each change ends in RefreshLength, which rewrites the texts. StartGame builds a
 * fresh condition from the selection. Sandbox hands the chosen size on to the sandbox menu; other
 * modes prepare a session, generate a map and fade into the map scene.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ModeSetupMenu : MonoBehaviour
{
	public int conditionIndex = 0;
	public int lengthIndex = 0;
	public bool replayTutorial = false;
	public GamepadMultiRowMenu menu;
	public Canvas mainCanvas;
	public SandboxSetupMenu sandboxMenu;
	public SessionChoiceMenu sessionChoiceMenu;

	public TextMeshProUGUI modeDescription;

	/// <summary>
	/// Cycling order is fixed: index 0 is the campaign and the last entry is sandbox, whose pair
	/// values (6, 8, 12, 16) are used as map sizes by RefreshLength and StartGame.
	/// </summary>
	Wincondition[] possibleConditions = new Wincondition[]  { new MultipleConditions(4), new BuildLighthouseWincondition(), new SupplyInnsCondition(), new FeedTheMonsterCondition(), new GatherGoldWincondition(), new Wincondition(Wincondition.ConditionType.NONE, new List<KeyValuePair<Wincondition.ConditionLength, int>> {
	new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.SHORT,6),
	new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.MEDIUM,8),
	new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.LONG,12),
	new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.VERY_LONG,16)
	}) };
	public TextMeshProUGUI modeTypeText;
	public TextMeshProUGUI modeLengthText;
	public TextMeshProUGUI tutorialText;

	[HideInInspector]
	public int activeGameIndex;

	public void CloseSandbox()
	{
		// Closes the sandbox overlay, then opens this menu from inside the close callback. The
		// selection indicator stays hidden during the transition and is shown and refreshed once
		// opening finishes.
		MenuManager.CloseWithOverlay(sandboxMenu.gameObject, sandboxMenu.transform.GetChild(0).gameObject, sandboxMenu.menu, new Vector2(0, -1500), () =>
		{
			MenuManager.OpenWithOverlay(gameObject, transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), () =>
			{
				menu.selectionIndicator.gameObject.SetActive(true);
				menu.RefreshIndicator();
			});
			menu.selectionIndicator.gameObject.SetActive(false);

		});
	}

	/// <summary>
	/// Refreshes every time the menu is enabled, so the texts match the stored indices.
	/// </summary>
	private void OnEnable()
	{
		RefreshLength();
	}

	public void SwapMode()
	{
		MusicHolder.instance.PlayButtonConfirm();
		conditionIndex++;
		// Wraps forward; with 6 templates, index 5 becomes 6 and then 0.
		if (conditionIndex >= possibleConditions.Length)
		{
			conditionIndex = 0;
		}
		RefreshLength();
	}

	public void SwapLength()
	{
		MusicHolder.instance.PlayButtonConfirm();
		// Lengths only cycle when the mode has a non-null, non-empty pair list (default of a List
		// is null). Otherwise the sound still plays but nothing changes.
		if (possibleConditions[conditionIndex].conditionTypes != default(List<KeyValuePair<Wincondition.ConditionLength, int>>) && possibleConditions[conditionIndex].conditionTypes.Count > 0)
		{
			lengthIndex++;
			if (lengthIndex >= possibleConditions[conditionIndex].conditionTypes.Count)
			{
				lengthIndex = 0;
			}
			RefreshLength();
		}
	}

	public void SwapTutorial()
	{
		MusicHolder.instance.PlayButtonConfirm();
		replayTutorial = !replayTutorial;
		RefreshTutorial();
	}


	public void ReduceLength()
	{
		MusicHolder.instance.PlayButtonConfirm();
		if (possibleConditions[conditionIndex].conditionTypes != default(List<KeyValuePair<Wincondition.ConditionLength, int>>) && possibleConditions[conditionIndex].conditionTypes.Count > 0)
		{
			lengthIndex--;
			if (lengthIndex < 0)
			{
				// Wraps backward; with 4 pairs, index 0 becomes -1 and then 3.
				lengthIndex = possibleConditions[conditionIndex].conditionTypes.Count - 1;
			}
			RefreshLength();
		}
	}

	public void SwapModeBack()
	{
		MusicHolder.instance.PlayButtonConfirm();
		conditionIndex--;
		if (conditionIndex < 0)
		{
			// With 6 templates, index 0 wraps to 5.
			conditionIndex = possibleConditions.Length - 1;
		}
		RefreshLength();
	}


	public void RefreshLength()
	{
		// Lighthouse and campaign show "-" because StartGame does not take their target from the
		// pair list. It uses a class constant and a fixed 4 instead.
		if(possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.BUILD_A_LIGHTHOUSE || possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
		{
			modeLengthText.text = "-";
		}
		else {
			if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.NONE)
			{
				// Sandbox formats the pair value into the translated map-size template; for
				// example, lengthIndex 2 gives 12.
				modeLengthText.text = string.Format(TranslationHandler.Translate("map_size_select"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
			}
			else {
				// Other modes show the raw target number from the selected pair.
				modeLengthText.text = possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value + "";
			}
		}
		RefreshMode();
		RefreshTutorial();
	}

	public void RefreshTutorial()
	{
		// The yes/no key is translated first and then inserted into the translated tutorial
		// template.
		tutorialText.text = string.Format(TranslationHandler.Translate("game_replay_tutorial"), TranslationHandler.Translate(replayTutorial?"yes":"no"));
	}

	public void OnLeft()
	{
		// Row 0 changes mode, row 1 changes length and row 2 toggles the tutorial (the same toggle
		// in both directions); other rows do nothing.
		if (menu.GetYIndex() == 0)
		{
			SwapModeBack();
		}
		else if (menu.GetYIndex() == 1)
		{
			ReduceLength();
		}else if(menu.GetYIndex() == 2)
		{
			SwapTutorial();
		}
	}

	public void OnRight()
	{
		if (menu.GetYIndex() == 0)
		{
			SwapMode();
		}
		else if (menu.GetYIndex() == 1)
		{
			SwapLength();
		}
		else if (menu.GetYIndex() == 2)
		{
			SwapTutorial();
		}
	}

	public void RefreshMode()
	{
		// No default case, so an unlisted type leaves the previous description in place.
		switch (possibleConditions[conditionIndex].conditionType)
		{
			case Wincondition.ConditionType.NONE:
				modeDescription.text = TranslationHandler.Translate("sandbox_mode_description");
				break;
			case Wincondition.ConditionType.GET_RICH:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_gold"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
				break;
			case Wincondition.ConditionType.FEED_THE_MONSTER:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_fish"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
				break;
			case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_lighthouse"));
				break;
			case Wincondition.ConditionType.SUPPLY_INNS:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_inns"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
				break;
			case Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_campaign"));
				break;
		}
		modeTypeText.text = possibleConditions[conditionIndex].GetName();
		
	}

	public void StartGame()
	{
		MusicHolder.instance.PlayButtonConfirm();
		GameMap.MapSettings map_s = new GameMap.MapSettings();
		// Each branch constructs a new condition, so the templates in possibleConditions are never
		// given to a game.
		switch (possibleConditions[conditionIndex].conditionType)
		{
			case Wincondition.ConditionType.NONE:
				// Sandbox gets a zero value here; its size is passed to the sandbox menu
				// separately.
				map_s.wincondition = new Wincondition(Wincondition.ConditionType.NONE, 0, true);
				break;
			case Wincondition.ConditionType.GET_RICH:
				map_s.wincondition = new GatherGoldWincondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, true);
				break;
			case Wincondition.ConditionType.FEED_THE_MONSTER:
				map_s.wincondition = new FeedTheMonsterCondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, true);
				break;
			case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
				// The lighthouse target comes from the class constant, not from lengthIndex.
				map_s.wincondition = new BuildLighthouseWincondition(BuildLighthouseWincondition.MAX_LIGHTHOUSE_STEP_PROGRESS, true);
				break;
			case Wincondition.ConditionType.SUPPLY_INNS:
				map_s.wincondition = new SupplyInnsCondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, true);
				break;
			case Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE:
				map_s.wincondition = new MultipleConditions(4);
				break;
		}
		Debug.Log("Preparing new session with " + activeGameIndex);
		// Sandbox uses the chosen value for both width and height (for example 8 gives an 8x8 map)
		// and prepares no session here.
		if (map_s.wincondition.conditionType == Wincondition.ConditionType.NONE)
		{
			var len = possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value;
			OpenSandbox(len, len, map_s);
		}
		else {
			Profile.getInstance().PrepareNewSession(activeGameIndex, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
			int w, h;
			// Campaign maps are 10x10; every other non-sandbox mode gets 8x8.
			if (map_s.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
			{
				w = h = 10;
			}
			else {
				w = h = 8;
			}
			
			// The map and the started flag go onto the profile's activeSession, which is only read
			// after PrepareNewSession.
			Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(w, h, map_s));
			Profile.getInstance().activeSession.gameStarted = true;

			// Replaying starts at the intro step; skipping jumps to TASK_SELL_DONE and adds the
			// "SD" flag.
			if (replayTutorial)
			{
				Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO);
			}
			else
			{
				Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE);
				Profile.getInstance().activeSession.flagList.Add("SD");
			}
			StartLoading();
		}





	}


	public void StartLoading()
	{
		// Shows the loading indicator, sets the fader to black and fades the music over 0.5
		// seconds. "MapScene" only starts loading asynchronously in the fade's completion
		// callback.
		LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
		Fader.instance.SetColor(Color.black);
		MusicHandler.currentHandler.FadeOutMusic(0.5F);
		Fader.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0f, 1F, 1F, true, () =>
		{
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("MapScene");
		});
	}

	public void Back()
	{
		MusicHolder.instance.PlayButtonConfirm();
		// Closes this menu, then opens the session choice menu's parent object with its profile
		// selection menu, hiding its indicator until the opening completes.
		MenuManager.CloseWithOverlay(gameObject, transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), () =>
		{
			MenuManager.OpenWithOverlay(sessionChoiceMenu.transform.parent.gameObject, sessionChoiceMenu.transform.GetChild(0).gameObject, sessionChoiceMenu.profileSelectionMenu, new Vector2(0, -1500), () =>
			{
				sessionChoiceMenu.profileSelectionMenu.selectionIndicator.gameObject.SetActive(true);
				sessionChoiceMenu.profileSelectionMenu.RefreshIndicator();
			});
			sessionChoiceMenu.profileSelectionMenu.selectionIndicator.gameObject.SetActive(false);
		});
	}


	public void OpenSandbox(int w, int h, GameMap.MapSettings settings)
	{
		// Inside the close callback, sandboxMenu.Refresh() is called before w, h and mapSettings
		// are assigned.
		MenuManager.CloseWithOverlay(gameObject, transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), () =>
		{
			MenuManager.OpenWithOverlay(sandboxMenu.gameObject, sandboxMenu.transform.GetChild(0).gameObject, sandboxMenu.menu, new Vector2(0, -1500), () =>
			{
				sandboxMenu.menu.selectionIndicator.gameObject.SetActive(true);
				sandboxMenu.menu.RefreshIndicator();
			});
			sandboxMenu.Refresh();
			sandboxMenu.w = w;
			sandboxMenu.h = h;
			sandboxMenu.mapSettings = settings;
			sandboxMenu.menu.selectionIndicator.gameObject.SetActive(false);
		});
	}
}
