/*
 * Checks the singing carrot minigame: repeating its songs earns carrot faction reputation, a wrong
 * note or escape ends the session, and the tile then rests for a number of days. Heard reads the
 * carrot's private state by reflection to learn each song once the player may answer. The
 * constructor runs again before every test, because xUnit creates a new instance for each test, so
 * each test starts on a freshly set up session.
 */
using System.Collections.Generic;
using System.Reflection;
using Xunit;

public class CarrotSongTests : PuzzleIslandTest
{
	private readonly IslandTileStruct carrot;
	private readonly FactionRelationship.Faction faction;

	public CarrotSongTests()
	{
		// The flag has to be added before the carrot tile and its faction are looked up.
		Session.flagList.Add("12");
		carrot = At("coldwild_carrot");
		faction = Session.currentMap.factions.availableFactions[SingingCarrot.CARROT_FACTION];
	}

	/// <summary>The song the carrot has sung, once the buttons are back up for the player to repeat it.</summary>
	private List<int> Heard()
	{
		SingingCarrot singer = On<SingingCarrot>(carrot);
		// PlayUntil plays one frame at a time, at most 1200 frames, until the carrot's private
		// listening field turns true.
		PlayUntil(() => (bool)typeof(SingingCarrot).GetField("listening", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(singer));
		// The song is copied into a new list, so the carrot changing its field later leaves the
		// returned notes unchanged.
		return new List<int>((List<int>)typeof(SingingCarrot).GetField("song", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(singer));
	}

	[Fact]
	public void Repeating_the_three_carrot_songs_earns_carrot_reputation()
	{
		Open();
		Tap(carrot);
		Choose(T("start_carrot_song"));
		Assert.Equal(CarrotTileStruct.RELOAD_TIME, ((CarrotTileStruct)carrot).daysLeft);
		Assert.False(Scene.canLeave);
		int notes = 0;
		for (int song = 0; song < 3; song++)
		{
			List<int> heard = Heard();
			// At relationship level 0 the songs have 2, 3 and 4 notes, so all three give 9 notes
			// in total.
			Assert.Equal(2 + song, heard.Count);
			PlayNotes(heard);
			notes += heard.Count;
		}
		Assert.True(Scene.canLeave);
		// Reputation grows per note repeated, so 9 notes give 9 × REPUTATION_PER_NOTE.
		Assert.Equal(notes * SingingCarrot.REPUTATION_PER_NOTE, faction.reputation);
		Assert.True(FactionPanel.activeFactionPanel.gameObject.activeSelf);
	}

	[Fact]
	public void Friendship_lengthens_the_song_a_wrong_note_ends_it_and_the_carrot_rests_three_days()
	{
		// Level 1 makes the first song one note longer, 3 instead of 2.
		faction.relationshipLevel = 1;
		Open();
		Tap(carrot);
		Choose(T("start_carrot_song"));
		List<int> heard = Heard();
		Assert.Equal(3, heard.Count);
		// Adding one modulo 4 turns the second note into a different one of four values, for
		// example 3 becomes 0.
		PlayNotes(new[] { heard[0], (heard[1] + 1) % 4, heard[2] });
		Assert.True(Scene.canLeave);
		Assert.Equal(0, faction.reputation);
		Assert.False(CarrotMinigameMenu.carrotMenu.gameObject.activeSelf);

		Tap(carrot);
		// While the carrot rests, the start option is gone and a "come back in x days" entry shows
		// RELOAD_TIME instead.
		Assert.Null(Option(T("start_carrot_song")));
		Assert.Contains(BuildingInteractionMenu.activeMenu.options.options, o => o.name == string.Format(T("come_back_in_x_days"), CarrotTileStruct.RELOAD_TIME));
		PassDays(CarrotTileStruct.RELOAD_TIME);
		Open();
		Tap(carrot);
		Choose(T("start_carrot_song"));
		// Escape leaves the song midway, and the 30 frames give the menu time to close.
		Key("escape");
		Play(30);
		Assert.True(Scene.canLeave);
		Assert.False(CarrotMinigameMenu.carrotMenu.gameObject.activeSelf);
	}

	[Fact]
	public void At_the_highest_friendship_the_carrot_gives_its_seed_once()
	{
		// This is the highest tier index, one below the award: the test expects no award option
		// here.
		faction.relationshipLevel = (short)(faction.relationshipTiers.Count - 1);
		Open();
		Tap(carrot);
		Assert.Null(Option(T("friendship_award")));
		Choose(T("cancel_interaction"));
		// Raising the level past the last tier index is what makes the award option appear.
		faction.relationshipLevel++;
		Tap(carrot);
		Choose(T("friendship_award"));
		Assert.True(Session.hasFlag("S4"));
		Assert.True(Scene.sceneControls.tutorialIntroMenu.gameObject.activeSelf);
		Dismiss(Scene.sceneControls.tutorialIntroMenu);
		Assert.True(Scene.itemMenu.gameObject.activeSelf);
		Dismiss(Scene.itemMenu);
		Tap(carrot);
		// The seed is given once, so after the award the option stays gone.
		Assert.Null(Option(T("friendship_award")));
	}
}
