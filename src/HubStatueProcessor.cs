/*
 * Lets the player restore four named statues by playing their note sequence during a campaign. A
 * statue offers the duduk while flag BD is set and its own flag is not: explorer G1, merchant G2,
 * builder G3, musician G4. StartPlaying closes the menu and starts that statue's sequence. On
 * success RestoreStatue sets the flag, plays a sound and rebuilds the statue, whose callback
 * checks progress across all four. Other building types get no option, and the switches do nothing
 * for them.
 */
using UnityEngine;
using DG.Tweening;

//processes the griette statues, restored by playing their tune on the duduk
public class HubStatueProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	/// <summary>
	/// Static, so only the first statue loads the prefab.
	/// </summary>
	public static GameObject hubDesc;

    public HubStatueProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		if (hubDesc == null)
			hubDesc = (GameObject)Resources.Load("buildinginfo/hubStatue");

	}

    public BuildingProcessor.BuildingOptionList getBuildingOptions()
    {
		BuildingProcessor.BuildingOptionList options = new BuildingOptionList(TranslationHandler.Translate(tile.buildingType), tile);
		Profile activeSession = Profile.getInstance();
		// Outside a campaign only the header is returned.
		if (activeSession.activeSession.isCampaign())
		{
			if (tile.buildingType == "coldwild_griette_explorer")
			{
				if (activeSession.activeSession.hasFlag("BD") &&
					!activeSession.activeSession.hasFlag("G1"))
				{
					AddDuduk(options);
				}
			}
			else if (tile.buildingType == "coldwild_griette_builder")
			{
				if (activeSession.activeSession.hasFlag("BD") &&
					!activeSession.activeSession.hasFlag("G3"))
				{
					AddDuduk(options);
				}
			}
			else if (tile.buildingType == "coldwild_griette_merchant")
			{
				if (activeSession.activeSession.hasFlag("BD") &&
					!activeSession.activeSession.hasFlag("G2"))
				{
					AddDuduk(options);
				}
			}
			else if (tile.buildingType == "coldwild_griette_musician")
			{
				if (activeSession.activeSession.hasFlag("BD") &&
					!activeSession.activeSession.hasFlag("G4"))
				{
					AddDuduk(options);
				}
			}
		}

        return options;
    }

	void AddDuduk(BuildingProcessor.BuildingOptionList options)
	{
		options.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("play_duduk"), StartPlaying, null, false));
	}

	public GameObject getDescriptor()
	{
		GameObject displayUI = ColdwildPoolManager.Create(hubDesc);
		displayUI.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate(tile.buildingType);

		return displayUI;
	}

	public void StartPlaying()
	{
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
		{
			// The sequence follows the statue; the musician maps to STATUE_LAST, the same tune
			// CheckDecodeFourthScroll shows on the sheet.
			switch (tile.buildingType)
			{
				case "coldwild_griette_explorer":
					LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE, RestoreStatue);
					break;
				case "coldwild_griette_merchant":
					LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_TWO, RestoreStatue);
					break;
				case "coldwild_griette_builder":
					LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_THREE, RestoreStatue);
					break;
				case "coldwild_griette_musician":
					LocalMapScene.instance.StartSpellPlay(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST, RestoreStatue);
					break;
			}
		});
	}

	public void RestoreStatue()
	{
		switch (tile.buildingType)
		{
			case "coldwild_griette_explorer":
				Profile.getInstance().activeSession.flagList.Add("G1");
				break;
			case "coldwild_griette_merchant":
				Profile.getInstance().activeSession.flagList.Add("G2");
				break;
			case "coldwild_griette_builder":
				Profile.getInstance().activeSession.flagList.Add("G3");
				break;
			case "coldwild_griette_musician":
				Profile.getInstance().activeSession.flagList.Add("G4");
				break;
		}

		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.grietteRestoredSound, 1.0f, 1.0f, 1.0f, true);
		// The statue object is found by tile id in the renderer's island list, and its Rebuild
		// gets CheckDecodeFourthScroll as callback.
		LocalMapScene.instance.islandRenderer.islandList[this.tile.tileId].GetComponent<GrietteStatue>().Rebuild(CheckDecodeFourthScroll);
	}

	/// <summary>
	/// Runs after each restoration. With G1, G2 and G3 set but not G4 it reveals the sheet for the
	/// last tune and toasts a new island. With all four set it grants 3500 gold and flag S5 and
	/// shows the seed item, so the reward comes on whichever restoration completes the four.
	/// </summary>
	public void CheckDecodeFourthScroll()
	{
		Profile profile = Profile.getInstance();

		if (profile.activeSession.hasFlag("G1") &&
			profile.activeSession.hasFlag("G2") &&
			profile.activeSession.hasFlag("G3"))
		{
			if (!profile.activeSession.hasFlag("G4"))
			{
				LocalMapScene.instance.sheet.gameObject.SetActive(true);
				LocalMapScene.instance.sheet.Init(LocalMapScene.instance.spellPlayMenu.colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST), true, UILookup.instance.sheetSpriteFourthStatue, new Vector2(132, -212), 10.0f);
				MenuManager.AttemptOpen(LocalMapScene.instance.sheet.fakeMenu);
				LocalMapScene.instance.sheet.Reveal();
				
				ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("new_island_revealed"));
			}
			else
			{
				Profile.getInstance().activeSession.resources.ChangeMoneyBy(3500);
				profile.activeSession.flagList.Add("S5");
				LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed5Sprite, delegate () {

					// Inside the item menu callback, waits 1.75 seconds, then flies 7 coins from
					// island list entry 0 to the gold panel.
					DOTween.Sequence().AppendInterval(1.75f).OnComplete(delegate () {
						EffectDirector.activeDirector.FlyUpCoins(LocalMapScene.instance.islandRenderer.islandList[0], EffectDirector.activeDirector.uiGoldPanel, 7, 1.0f);
					});
					
				});
			}
		}
	}
	
}
