/*
 * Writes a profile to the save file and reads it back through a new profile. One test fills a
 * session with gold, cargo, reputation, goal progress, a quest, read mail, time and a tutorial
 * step and checks each after reload; one truncates the save and checks the .bak copy and the
 * backup offered by the main menu; one writes the older layout by hand from the current sessions'
 * own records to check the flags and defaults the reader adds.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests : GameTest
{
	[Fact]
	public void A_played_session_comes_back_whole_after_a_restart()
	{
		Profile p = Profile.getInstance();
		// Slot 1 with a maintenance multiplier of 2, which the reload must keep along with freeFF.
		p.PrepareNewSession(1, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 2, true));
		GameSession s = p.activeSession;
		s.AssignMap(MapGenerator.Generate(10, 10, new GameMap.MapSettings { wincondition = new MultipleConditions(4) }));
		s.gameStarted = true;
		// 350 on top of the 150 a new session starts with gives the 500 checked after reload.
		s.resources.ChangeMoneyBy(350);
		s.getPlayerShip().mainShipContainer.Add("res_wood", 7, 50);
		s.currentMap.factions.availableFactions["coldwild_tradeguild_0"].IncreaseReputation(120);
		s.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER).SetProgress(200);
		s.AddQuest(QuestGenerator.GenerateLetterQuest(s.islandId, 0, 3, 0));
		s.ReceiveMail(new Mail(1));
		s.ReadMail(s.playerMail[0]);
		s.timer.Advance(25f);
		s.SetStep(GameSession.TUTORIAL_STEP.VISIT_MARKET);
		p.Save(true);

		GameSession l = NewProfile().sessions[1];
		Assert.True(l.gameStarted);
		Assert.Equal(500, l.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.Equal(7, l.getPlayerShip().mainShipContainer.CountAmount("res_wood"));
		// No battery was added: the ten come with the starter ship and must survive the reload
		// too.
		Assert.Equal(10, l.getPlayerShip().mainShipContainer.CountAmount("res_battery"));
		Assert.Equal(120, l.currentMap.factions.availableFactions["coldwild_tradeguild_0"].reputation);
		Assert.Equal(200, l.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER).progress);
		Assert.Equal(3, Assert.Single(l.questList).GetTargetIslandId());
		Assert.True(Assert.Single(l.playerMail).wasRead);
		Assert.Equal(s.timer.day, l.timer.day);
		Assert.Equal(2, l.timer.day);
		Assert.Equal(GameSession.TUTORIAL_STEP.VISIT_MARKET, l.tutorialStep);
		Assert.True(l.sessionSettings.freeFF);
		Assert.Equal(2, l.sessionSettings.maintenanceCostMultiplier);
	}

	[Fact]
	public void A_corrupted_save_is_kept_as_bak_and_the_main_menu_restores_the_last_quarter_hour_backup()
	{
		Profile p = Profile.getInstance();
		// Three saves, each 1000 gold richer and more than a quarter hour of steps apart, so
		// backups are written between them.
		for (int i = 1; i <= 3; i++)
		{
			p.sessions[0].resources.ChangeMoneyBy(1000);
			p.Save(true);
			Engine.Step(15 * 60 + 1);
		}
		Assert.True(File.Exists(Profile.SAVE_FILE_PATH + ".bk1"));
		byte[] save = File.ReadAllBytes(Profile.SAVE_FILE_PATH);
		// Keeping only the first half of the file corrupts it.
		File.WriteAllBytes(Profile.SAVE_FILE_PATH, save[..(save.Length / 2)]);

		p = NewProfile();
		Assert.True(p.restoreBackup);
		Assert.True(File.Exists(Profile.SAVE_FILE_PATH + "1.bak"));
		// The new profile falls back to a fresh session of 150 gold and keeps restoreBackup set
		// until the player answers the menu.
		Assert.Equal(150, p.sessions[0].resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Load("MainMenuScene");
		Play(60);
		Assert.True(MenuManager.currentManager.isOpen(ModalMenu.currentMenu));
		Key("confirm");
		Assert.False(p.restoreBackup);
		// 2150 = 150 + 2 × 1000: the restored backup holds the second save, not the third with
		// 3150.
		Assert.Equal(2150, p.sessions[0].resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
	}

	[Fact]
	public void A_save_of_the_previous_version_loads_with_the_flags_the_new_version_adds()
	{
		Profile p = Profile.getInstance();
		// Every island's tiles are cleared before the records are cut.
		foreach (GameSession s in p.sessions) foreach (IslandMapStruct island in s.currentMap.islands) island.tiles.Clear();
		p.sessions[2].resources.ChangeMoneyBy(70);
		MemoryStream file = new MemoryStream();
		BinaryWriter w = new BinaryWriter(file);
		// The header is the version constant, two flags written true, then the language and
		// settings; the loaded startedFirstGame and islandPurchaseTipShown are expected true.
		w.Write(Profile.Version.MULTILAYER_QUEST_KEYS);
		w.Write(true);
		w.Write("en");
		w.Write(true);
		p.settings.Save(w);
		foreach (GameSession s in p.sessions)
		{
			// version 14 ships held no water, sessions no mail or notes
			byte[] session = Bytes(s.Save);
			// shipEnd is the offset just past the ship record in the session bytes: one byte,
			// four, the resources record, four more, then the ship.
			int shipEnd = 1 + 4 + Bytes(s.resources.Save).Length + 4 + Bytes(s.getPlayerShip().Save).Length;
			// Write(byte[]) adds no length prefix, so the two pieces read as one session: all but
			// the ship's last four bytes, then the rest without the session's final eight.
			w.Write(session[..(shipEnd - 4)]);
			w.Write(session[shipEnd..^8]);
		}
		File.WriteAllBytes(Profile.SAVE_FILE_PATH, file.ToArray());

		Profile loaded = NewProfile();
		GameSession l = loaded.sessions[2];
		Assert.True(loaded.startedFirstGame && loaded.islandPurchaseTipShown);
		// 150 + 70 = 220 in slot 2.
		Assert.Equal(220, l.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		// Every flag the reader gives the old session must be one of these four.
		Assert.Subset(new System.Collections.Generic.HashSet<string> { "HR", "SD", "CO", "LR" }, new System.Collections.Generic.HashSet<string>(l.flagList));
		Assert.Empty(l.playerMail);
	}

	/// <summary>
	/// Captures a record's bytes by running its Save on a BinaryWriter over a memory stream.
	/// </summary>
	private static byte[] Bytes(Action<BinaryWriter> save)
	{
		MemoryStream stream = new MemoryStream();
		save(new BinaryWriter(stream));
		return stream.ToArray();
	}
}
