/*
 * Checks buying an island from the bottom bar. The price is taken only when affordable, ownership
 * turns to the player, the manage button's sprite switches, and a quest's island purchase step
 * advances.
 */
using UnityEngine.UI;
using Xunit;
using static IslandMapStruct;
using static QuestGenerator;

public class IslandPurchaseTests : IslandTest
{
	[Fact]
	public void Buying_the_island_spends_its_price_makes_it_the_players_and_advances_the_island_purchase_quest()
	{
		IslandMapStruct island = Dock(IslandType.Lake, false);
		// The quest's first step is buying a coldwild_lake_island and its second a delivery, so a
		// purchase moves currentStep from 0 to 1.
		MultiLayerQuest quest = new MultiLayerQuest("q", island.islandId, 0, island.islandId, 0, 0, 0, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, new MultiLayerQuest.INTERMEDIATE_STEP[] {
			new MultiLayerQuest.INTERMEDIATE_STEP_ISLAND_PURCHASE("buy_island_quest_name", "coldwild_lake_island"),
			new MultiLayerQuest.INTERMEDIATE_STEP("deliver", island.islandId, 0, MultiLayerQuest.INTERMEDIATE_STEP.STEP_TYPE.RETURN_PASSENGER, "ash", "ash") }, "x");
		Session.AddQuest(quest);
		Open();
		BottomActionMenu actions = ResourceGatheringSceneControls.instance.bottomActionMenu;
		Image manage = actions.manageIslandButton.GetComponent<Image>();
		Assert.Equal(actions.buyIslandSprite, manage.sprite);

		// Bar and Purchase press keys, so the bar must be open before Buy is confirmed.
		Bar();
		Purchase();
		Assert.Equal(T("cant_afford_to_purchase_this_island"), Toast);
		// 150 gold is too little, and nothing is spent.
		Assert.Equal(150, Gold);
		Assert.Equal(Ownership.Purchasable, island.ownership);
		Assert.Equal(0, quest.currentStep);

		Session.resources.ChangeMoneyBy(60);
		Purchase();
		// 150 + 60 = 210, and the lake price leaves 10, so it costs 200.
		Assert.Equal(10, Gold);
		Assert.Equal(Ownership.ByPlayer, island.ownership);
		Assert.Equal(1, quest.currentStep);
		Assert.Equal(actions.manageIslandSprite, manage.sprite);
	}

	[Fact]
	public void Island_types_are_priced_by_the_table()
	{
		IslandMapStruct island = Dock(IslandType.Spices, false);
		// Sets gold to 1499, one short of the spices island's price of 1500.
		Session.resources.ChangeMoneyBy(1499 - Gold);
		Open();
		Bar();
		Purchase();
		Assert.Equal(Ownership.Purchasable, island.ownership);
		Session.resources.ChangeMoneyBy(1);
		Purchase();
		// After adding 1 gold, the purchase takes all 1500 and leaves 0.
		Assert.Equal(0, Gold);
		Assert.Equal(Ownership.ByPlayer, island.ownership);
	}
}
