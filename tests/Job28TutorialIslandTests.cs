using Xunit;

public class Job28TutorialIslandTests : IslandTest
{
	[Fact]
	public void The_refuel_task_opens_the_fuel_depot_and_no_other_building()
	{
		IslandMapStruct capital = Dock(Session.currentMap.capitalIsland, false);
		Session.SetStep(GameSession.TUTORIAL_STEP.FUEL_THE_SHIP_WAIT, false);
		Open();
		Tap(capital.GetFirstTileWithType("coldwild_postoffice"));
		Assert.Equal(T("fuel_the_ship_first"), Toast);
		Tap(capital.GetFirstTileWithType("coldwild_fueldepot"));
		Assert.Same(capital.GetFirstTileWithType("coldwild_fueldepot"), BuildingInteractionMenu.activeMenu.options.tile);
	}
}
