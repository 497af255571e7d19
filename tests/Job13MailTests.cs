using System.Collections.Generic;
using Xunit;

public class Job13MailTests : DockedIslandTest
{
	[Fact]
	public void Mail_received_on_docking_is_read_at_the_post_office_once_and_sets_its_flag()
	{
		GameSession s = StartCampaign();
		for (int i = 0; i < 16; i++) s.currentMap.islands[i].visited = true;
		Dock(s.currentMap.capitalIsland);
		List<string> heard = Listen(Mail.MAIL_CHANNEL_KEY);
		Mail.CheckReceiveMail(s);
		Assert.True(s.HasMail(0));
		Assert.Contains(Mail.MAIL_RECEIVED_MSG_KEY, heard);
		int received = s.playerMail.Count;
		Mail.CheckReceiveMail(s);
		s.ReceiveMail(new Mail(0));
		Assert.Equal(received, s.playerMail.Count);

		Mail letter = s.getNewMail();
		Assert.Equal(0, letter.key);
		Choose(Processor<PostOfficeProcessor>("coldwild_postoffice"), options => options.FindIndex(o => o.icon == BuildingProcessor.BuildingOption.ICON_TYPE.CHECK_MAIL));
		Assert.True(scene.letterDisplay.gameObject.activeSelf);
		scene.letterDisplay.Hide();
		Frames(3);
		Assert.True(letter.wasRead);
		Assert.True(s.hasFlag("4"));
		Assert.Contains(Mail.MAIL_READ_MSG_KEY, heard);
		Assert.NotEqual(letter, s.getNewMail());

		s.ReceiveMail(new Mail(1), true, true);
		Assert.Single(s.playerNotes);
		Assert.Equal(received, s.playerMail.Count);
	}

	[Fact]
	public void Mailboxes_built_for_the_uncles_quest_cost_goods_raise_guild_reputation_and_advance_the_quest()
	{
		GameSession s = StartCampaign();
		s.flagList.Add("6");
		Dock(s.currentMap.capitalIsland);
		Choose(Processor<PostOfficeProcessor>("coldwild_postoffice"), "MailboxQuest");
		scene.questWindow.Accept();
		Frames(3);
		QuestGenerator.MultiLayerQuest quest = s.GetQuest("mbx");
		var step = (QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING)quest.GetCurrentStep();
		SingletonTemplate<ObserverEngine>.instance.AddListener(Mail.MAIL_CHANNEL_KEY, ResourceGatheringSceneControls.instance);
		List<IslandMapStruct> redGuilds = s.currentMap.getIslandsWithBuilding("coldwild_tradeguild", step.targetBiome);
		FactionRelationship.Faction guild = s.currentMap.factions.availableFactions["coldwild_tradeguild_" + step.targetBiome];

		TradeGuildTileStruct tile = (TradeGuildTileStruct)Dock(redGuilds[0]).GetFirstTileWithType("coldwild_tradeguild");
		Processor<TradeGuildProcessor>("coldwild_tradeguild").BuildMailbox();
		Frames(3);
		Assert.False(tile.hasMailbox);
		Assert.Equal(0, guild.reputation);

		s.getPlayerShip().mainShipContainer.Add("res_iron_ingot", 5, ResourceLoader.GetMaxStackSize("res_iron_ingot"));
		s.getPlayerShip().mainShipContainer.Add("res_lumber", 5, ResourceLoader.GetMaxStackSize("res_lumber"));
		Choose(Processor<TradeGuildProcessor>("coldwild_tradeguild"), "BuildMailbox");
		Assert.True(tile.hasMailbox);
		Assert.Equal(0, s.getPlayerShip().mainShipContainer.CountAmount("res_iron_ingot") + s.getPlayerShip().mainShipContainer.CountAmount("res_lumber"));
		Assert.Equal(200, guild.reputation);
		Assert.Equal(1, step.mailboxesBuilt);
		Assert.Equal(step.mailboxesNeeded == 1 ? 1 : 0, quest.currentStep);
	}
}
