using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class Job21CarrotSongTests : IslandPuzzleTest
{
	private GameSession s;
	private IslandTileStruct carrot;
	private SingingCarrot singer;
	private FactionRelationship.Faction faction;

	private void AtTheCarrot()
	{
		s = StartGame(new MultipleConditions(4));
		s.flagList.Add("12");
		carrot = Dock("coldwild_carrot");
		singer = OnTile<SingingCarrot>(carrot);
		singer.noteColors = new[] { Color.red, Color.green, Color.blue, Color.white };
		singer.noteClips = new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() };
		faction = s.currentMap.factions.availableFactions[SingingCarrot.CARROT_FACTION];
	}

	/// <summary>What the carrot has just sung (the notes the player hears).</summary>
	private List<int> Song()
	{
		Frames(2);
		return new List<int>((List<int>)typeof(SingingCarrot).GetField("song", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(singer));
	}

	[Fact]
	public void Repeating_the_three_carrot_songs_earns_carrot_reputation()
	{
		AtTheCarrot();
		Assert.True(Press(carrot, nameof(CarrotProcessor.StartSinging)));
		Assert.Equal(CarrotTileStruct.RELOAD_TIME, ((CarrotTileStruct)carrot).daysLeft);
		Assert.False(scene.canLeave);
		int notes = 0;
		for (int song = 0; song < 3; song++)
		{
			List<int> heard = Song();
			Assert.Equal(2 + song, heard.Count);
			PlayNotes(heard);
			notes += heard.Count;
		}
		Assert.True(scene.canLeave);
		Assert.Equal(notes * SingingCarrot.REPUTATION_PER_NOTE, faction.reputation);
		Assert.True(FactionPanel.activeFactionPanel.gameObject.activeSelf);
	}

	[Fact]
	public void Friendship_lengthens_the_song_a_wrong_note_ends_it_and_the_carrot_rests_three_days()
	{
		AtTheCarrot();
		faction.relationshipLevel = 1;
		Assert.True(Press(carrot, nameof(CarrotProcessor.StartSinging)));
		List<int> heard = Song();
		Assert.Equal(3, heard.Count);
		PlayNotes(new[] { heard[0], (heard[1] + 1) % 4, heard[2] });
		Assert.True(scene.canLeave);
		Assert.Equal(0, faction.reputation);
		Assert.False(CarrotMinigameMenu.carrotMenu.gameObject.activeSelf);

		for (int day = 1; day <= CarrotTileStruct.RELOAD_TIME; day++)
		{
			Assert.False(Press(carrot, nameof(CarrotProcessor.StartSinging)));
			s.currentMap.NewDay(day);
		}
		Assert.True(Press(carrot, nameof(CarrotProcessor.StartSinging)));
		CarrotMinigameMenu.carrotMenu.CancelInput();
		Assert.True(scene.canLeave);
	}

	[Fact]
	public void At_the_highest_friendship_the_carrot_gives_its_seed_once()
	{
		AtTheCarrot();
		faction.relationshipLevel = (short)(faction.relationshipTiers.Count - 1);
		Assert.False(Press(carrot, nameof(CarrotProcessor.ReceiveSeed)));
		faction.relationshipLevel++;
		Assert.True(Press(carrot, nameof(CarrotProcessor.ReceiveSeed)));
		Assert.True(s.hasFlag("S4"));
		Assert.True(scene.sceneControls.tutorialIntroMenu.gameObject.activeSelf);
		Assert.False(Press(carrot, nameof(CarrotProcessor.ReceiveSeed)));
	}
}
