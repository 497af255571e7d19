using System.IO;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void A_started_campaign_saved_and_loaded_again_holds_the_same_session()
	{
		Profile profile = Profile.getInstance();
		GameMap.MapSettings settings = new GameMap.MapSettings();
		settings.wincondition = new MultipleConditions(4);
		profile.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
		profile.activeSession.AssignMap(MapGenerator.Generate(10, 10, settings));
		profile.activeSession.gameStarted = true;
		profile.activeSession.resources.ChangeMoneyBy(25);
		int islands = profile.activeSession.currentMap.islands.Count;
		profile.Save(true);
		Assert.True(File.Exists(Profile.SAVE_FILE_PATH));

		Profile loaded = NewProfile();
		loaded.SetSession(0);
		Assert.True(loaded.activeSession.gameStarted);
		Assert.Equal(175, loaded.activeSession.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal(islands, loaded.activeSession.currentMap.islands.Count);
	}
}
