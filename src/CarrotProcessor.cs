/*
 * Builds the interaction menu for a carrot building tile. In a campaign where flag S4 is not set,
 * it adds a friendship reward option once the carrot faction's relationship level reaches its tier
 * count. It then adds either a song start option, when the tile's daysLeft is zero, or a disabled
 * countdown line. StartSinging resets the countdown to 3 and starts the song. ReceiveSeed sets S4,
 * so the reward option is not offered again.
 */
using System;
using TMPro;
using UnityEngine;

public class CarrotProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject carrotDescPrefab;

	public CarrotProcessor(IslandTileStruct relatedStruct)
		: base(relatedStruct)
	{
		// The prefab is loaded once and shared by every processor through the static field.
		if (carrotDescPrefab == null)
		{
			carrotDescPrefab = (GameObject)Resources.Load("buildinginfo/carrot", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions()
	{
		BuildingOptionList buildingOptionList = new BuildingOptionList(TranslationHandler.Translate("coldwild_carrot"), tile);
		GameSession activeSession = Profile.getInstance().activeSession;
		if (!activeSession.hasFlag("S4") && activeSession.isCampaign())
		{
			// The level is compared with the number of tiers: with 3 tiers, a level of 3 or more
			// qualifies.
			if (activeSession.currentMap.factions.availableFactions["coldwild_carrot"].relationshipLevel >= activeSession.currentMap.factions.availableFactions["coldwild_carrot"].relationshipTiers.Count)
			{
				buildingOptionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("friendship_award"), ReceiveSeed, ShowSomethingForYou));
			}
		}
		if ((tile as CarrotTileStruct).daysLeft == 0)
		{
			buildingOptionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, TranslationHandler.Translate("start_carrot_song"), StartSinging, ShowTip));
		}
		else
		{
			buildingOptionList.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.TRADE, string.Format(TranslationHandler.Translate("come_back_in_x_days"), (tile as CarrotTileStruct).daysLeft), null, null, _blankText: true));
		}
		return buildingOptionList;
	}

	public void ShowTip()
	{
		BuildingInteractionMenu.activeMenu.ShowCharacter("carrot", TranslationHandler.Translate("carrot_let_me_sing"));
	}

	public void ShowSomethingForYou()
	{
		BuildingInteractionMenu.activeMenu.ShowCharacter("carrot", TranslationHandler.Translate("carrot_something_for_you"));
	}

	public void ReceiveSeed()
	{
		// The menu is closed twice in nested callbacks before the flag is set and the award dialog
		// is shown. The seed item menu opens from the dialog's callback.
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate
		{
			BuildingInteractionMenu.activeMenu.CloseMenu(delegate
			{
				Profile.getInstance().activeSession.flagList.Add("S4");
				LocalMapScene.instance.sceneControls.tutorialIntroMenu.Show("carrot", TranslationHandler.Translate("coldwild_carrot"), TranslationHandler.Translate("carrot_seed_award"), TranslationHandler.Translate("button_thank_you_generic"), delegate
				{
					LocalMapScene.instance.itemMenu.Show(LocalMapScene.instance.itemMenu.seed4Sprite, null);
				});
			});
		});
	}

	public GameObject getDescriptor()
	{
		GameObject descriptor = ColdwildPoolManager.Create(carrotDescPrefab, Vector3.zero, Quaternion.identity);
		descriptor.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_carrot");
		return descriptor;
	}

	public void StartSinging()
	{
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate
		{
			(tile as CarrotTileStruct).daysLeft = 3;
			LocalMapScene.instance.StartCarrotSong(tile.tileId);
		});
	}
}
