/*
 * Shows the frozen fish map feature and lets the player feed it stored water. Its title and option
 * texts switch to the named version once flag 16 is set. Feeding is offered only while the ship
 * holds water; otherwise a disabled prompt to bring water appears.
 */
using UnityEngine;

//Processes Sam the Frozen Fish (cold wild map feature)
public class HugeFishProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor
{
	public static GameObject fishDescPrefab;

	public HugeFishProcessor(IslandTileStruct relatedStruct) : base(relatedStruct)
	{
		if (fishDescPrefab == null)
			fishDescPrefab = (GameObject)Resources.Load("buildinginfo/hugeFish");
	}

	public BuildingProcessor.BuildingOptionList getBuildingOptions()
	{
		BuildingOptionList options = 
		new BuildingProcessor.BuildingOptionList(
			TranslationHandler.Translate(NameRevealed(Profile.getInstance().activeSession) ? "sam_name" : "coldwild_hugefish"),
			tile);

		if (Profile.getInstance().activeSession.getPlayerShip().waterStored > 0)
		{
			options.options.Add(
				new BuildingOption(
					BuildingOption.ICON_TYPE.TRADE,

					TranslationHandler.Translate(NameRevealed(Profile.getInstance().activeSession) ? "start_feeding_fish_sam" : "start_feeding_fish_new"),
					StartFeeding,
					MoreWaterDesc,
					false));
		}
		else
		{
			options.options.Add(
				new BuildingOption(BuildingOption.ICON_TYPE.TRADE,
				TranslationHandler.Translate("bring_water"),
				null,
				null,
				true));
		}

		return options;
	}
	
	public GameObject getDescriptor()
	{
		GameObject displayUI = ColdwildPoolManager.Create(fishDescPrefab);
		if (NameRevealed(Profile.getInstance().activeSession))
		{
			displayUI.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("sam_name");
		}
		else
		{
			displayUI.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_hugefish");
		}

		return displayUI;
	}

	public static bool NameRevealed(GameSession session)
	{
		// A null session gives false; otherwise flag 16 is read from the profile's active session.
		return session != null && Profile.getInstance().activeSession.hasFlag("16");
	}

	public void StartFeeding()
	{
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate ()
		{
			GameSession session = Profile.getInstance().activeSession;
			int waterUsage = 0;
			Wincondition condition = session.currentMap.gamemodeSettings.GetCondition(Wincondition.ConditionType.FEED_THE_MONSTER);
			if (condition != null)
			{
				// Uses no more water than the FEED_THE_MONSTER condition still needs: 8 stored and
				// 5 remaining gives 5.
				waterUsage = Mathf.Min(session.getPlayerShip().waterStored, condition.getRemainingProgress());
			}
			// Without that condition, or when the minimum is zero or less, the amount becomes 1.
			if (waterUsage <= 0)
				waterUsage = 1;

			LocalMapScene.instance.StartFeeding(tile.tileId, waterUsage);
		});
	}

	public void MoreWaterDesc()
	{
		BuildingInteractionMenu.activeMenu.ShowCharacter("sam", TranslationHandler.Translate("fish_more_water"));
	}
}
