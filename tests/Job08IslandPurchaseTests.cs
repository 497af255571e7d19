using UnityEngine.UI;
using Xunit;

public class Job08IslandPurchaseTests : TradeIslandTest
{
	private void Purchase()
	{
		controls.OpenIslandManagement();
		Frames(30);
		ModalMenu.currentMenu.Confirm();
		Frames(2);
	}

	[Fact]
	public void Buying_the_island_spends_its_price_makes_it_the_players_and_advances_the_island_purchase_quest()
	{
		StartCampaign();
		Dock("coldwild_lake_island");
		QuestGenerator.MultiLayerQuest quest = new QuestGenerator.MultiLayerQuest("q", island.islandId, 0, island.islandId, 0, 0, 0, 0,
			QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP[] {
				new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_ISLAND_PURCHASE("buy_island_quest_name", "coldwild_lake_island"),
				new QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP("deliver", island.islandId, 0, QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ash", "ash") }, "x");
		Session.AddQuest(quest);
		Image manage = controls.bottomActionMenu.manageIslandButton.GetComponent<Image>();
		Assert.Equal(controls.bottomActionMenu.buyIslandSprite, manage.sprite);

		Purchase();
		Assert.Equal(150, Gold);
		Assert.Equal(IslandMapStruct.Ownership.Purchasable, island.ownership);
		Assert.Equal(0, quest.currentStep);

		Session.resources.ChangeMoneyBy(60);
		Purchase();
		Assert.Equal(10, Gold);
		Assert.Equal(IslandMapStruct.Ownership.ByPlayer, island.ownership);
		Assert.Equal(1, quest.currentStep);
		Assert.Equal(controls.bottomActionMenu.manageIslandSprite, manage.sprite);
	}

	[Fact]
	public void Island_types_are_priced_by_the_table()
	{
		StartCampaign();
		Dock("coldwild_spice_isle");
		Session.resources.ChangeMoneyBy(1499 - Gold);
		Purchase();
		Assert.NotEqual(IslandMapStruct.Ownership.ByPlayer, island.ownership);
		Session.resources.ChangeMoneyBy(1);
		Purchase();
		Assert.Equal(0, Gold);
		Assert.Equal(IslandMapStruct.Ownership.ByPlayer, island.ownership);
	}
}
