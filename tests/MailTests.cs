/*
 * Checks mail. Mail arrives on docking without duplicates, is read at the post office, and a
 * letter sets a flag once read. A post office quest asks for mailboxes at trade guilds, which cost
 * goods, give guild reputation and advance the quest.
 */
using Xunit;

public class MailTests : IslandTest
{
	[Fact]
	public void Mail_received_on_docking_is_read_at_the_post_office_once_and_sets_its_flag()
	{
		// Marks the first 16 islands visited before docking at the capital.
		for (int i = 0; i < 16; i++) Session.currentMap.islands[i].visited = true;
		Dock(Session.currentMap.capitalIsland, false);
		Open();
		Assert.True(Session.HasMail(0));
		int received = Session.playerMail.Count;
		Open();
		Session.ReceiveMail(new Mail(0));
		// Receiving key 0 again adds nothing, because the mail is already held.
		Assert.Equal(received, Session.playerMail.Count);

		// The newest unread letter is the one with key 0.
		Mail letter = Session.getNewMail();
		Assert.Equal(0, letter.key);
		Tap(Island.GetFirstTileWithType("coldwild_postoffice"));
		Choose(T("check_mail"));
		Assert.True(Scene.letterDisplay.gameObject.activeSelf);
		Key("confirm");
		Assert.False(Scene.letterDisplay.gameObject.activeSelf);
		Assert.True(letter.wasRead);
		Assert.True(Session.hasFlag("4"));
		// Once read, the letter is no longer returned as new mail.
		Assert.NotEqual(letter, Session.getNewMail());

		// With both extra arguments true, the mail becomes a note and not a letter.
		Session.ReceiveMail(new Mail(1), true, true);
		Assert.Single(Session.playerNotes);
		Assert.Equal(received, Session.playerMail.Count);
	}

	[Fact]
	public void Mailboxes_built_for_the_uncles_quest_cost_goods_raise_guild_reputation_and_advance_the_quest()
	{
		Session.flagList.Add("6");
		Dock(Session.currentMap.capitalIsland, false);
		Open();
		Tap(Island.GetFirstTileWithType("coldwild_postoffice"));
		Choose(T("mailbox_install_quest"));
		// Confirm accepts the quest, stored under mbx.
		Key("confirm");
		QuestGenerator.MultiLayerQuest quest = Session.GetQuest("mbx");
		var step = (QuestGenerator.MultiLayerQuest.INTERMEDIATE_STEP_MAILXBOX_BUILDING)quest.GetCurrentStep();
		// The guild's key ends in the step's target biome.
		FactionRelationship.Faction guild = Session.currentMap.factions.availableFactions["coldwild_tradeguild_" + step.targetBiome];

		// Docks at the first island in that biome that has a trade guild.
		TradeGuildTileStruct tile = (TradeGuildTileStruct)Dock(Session.currentMap.getIslandsWithBuilding("coldwild_tradeguild", step.targetBiome)[0], false).GetFirstTileWithType("coldwild_tradeguild");
		Open();
		Tap(tile);
		Choose(T("build_mailbox"));
		Assert.Equal(T("cant_afford_mailbox"), Toast);
		Assert.False(tile.hasMailbox);
		Assert.Equal(0, guild.reputation);

		// A mailbox costs 5 iron ingots and 5 lumber, all used up below.
		Stow("res_iron_ingot", 5);
		Stow("res_lumber", 5);
		Choose(T("build_mailbox"));
		Assert.True(tile.hasMailbox);
		Assert.Equal(0, Cargo("res_iron_ingot") + Cargo("res_lumber"));
		// One mailbox gives the guild 200 reputation.
		Assert.Equal(200, guild.reputation);
		Assert.Equal(1, step.mailboxesBuilt);
		// The quest moves on only if one mailbox was all the step needed.
		Assert.Equal(step.mailboxesNeeded == 1 ? 1 : 0, quest.currentStep);
	}
}
