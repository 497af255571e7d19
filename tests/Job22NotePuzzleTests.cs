using System.Linq;
using Xunit;

public class Job22NotePuzzleTests : IslandPuzzleTest
{
	private static int[] Notes(LocalMapScene.NOTE_SEQUENCE_TYPE type) => LocalMapScene.GetNoteSequence(type);

	[Fact]
	public void Playing_the_decoded_scroll_on_the_giant_hands_restores_them_and_a_wrong_note_fails()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		IslandTileStruct hands = Dock("coldwild_hands");
		GiantArms arms = OnTile<GiantArms>(hands);
		arms.buildingAnimation = Anim();
		Assert.False(Press(hands, nameof(GiantHandProcessor.StartPlaying)));
		s.flagList.Add("AD");

		Assert.True(Press(hands, nameof(GiantHandProcessor.StartPlaying)));
		Assert.True(scene.spellPlayMenu.gameObject.activeSelf);
		PlayNotes(new[] { (Notes(LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS)[0] + 1) % 4 });
		Assert.False(s.hasFlag("HR"));
		Assert.False(scene.spellPlayMenu.gameObject.activeSelf);
		Assert.True(scene.canLeave);

		Assert.True(Press(hands, nameof(GiantHandProcessor.StartPlaying)));
		PlayNotes(Notes(LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS));
		Assert.True(s.hasFlag("HR"));
		Assert.True(arms.buildingAnimation.enabled);
		Assert.True(scene.canLeave);
		Assert.False(Press(hands, nameof(GiantHandProcessor.StartPlaying)));
		Assert.True(Press(hands, nameof(GiantHandProcessor.StartGiveout), run: false));
	}

	[Fact]
	public void The_giants_decode_each_scroll_for_5_20_and_80_gems_and_show_its_notes()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		s.flagList.Add("10");
		IslandTileStruct giants = Dock("coldwild_giants");
		ResourceContainer hold = s.getPlayerShip().mainShipContainer;
		var scrolls = new[] { ("SA", "AD", 5, LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS), ("SB", "BD", 20, LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE), ("SC", "CD", 80, LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL) };
		foreach ((string found, string decoded, int gems, LocalMapScene.NOTE_SEQUENCE_TYPE type) in scrolls)
		{
			Assert.False(Press(giants, nameof(GiantProcessor.DecodeNextScroll)));
			s.flagList.Add(found);
			hold.Add("res_gem", gems - 1, 100);
			Assert.True(Press(giants, nameof(GiantProcessor.DecodeNextScroll)));
			Assert.False(s.hasFlag(decoded));
			hold.Add("res_gem", 1, 100);
			Assert.True(Press(giants, nameof(GiantProcessor.DecodeNextScroll)));
			Assert.True(s.hasFlag(decoded));
			Assert.Equal(0, hold.CountAmount("res_gem"));
			Assert.True(scene.sheet.gameObject.activeSelf);
			Assert.Equal(Notes(type).Select(n => scene.spellPlayMenu.colorCodes[n]), scene.sheet.notes.Select(n => n.color));
		}
		Assert.False(Press(giants, nameof(GiantProcessor.DecodeNextScroll)));
	}

	[Fact]
	public void The_third_restored_statue_reveals_the_fourth_scroll_and_the_fourth_pays_out()
	{
		GameSession s = StartGame(new MultipleConditions(4));
		s.flagList.AddRange(new[] { "BD", "G2", "G3" });
		IslandTileStruct explorer = Dock("coldwild_griette_explorer");
		GrietteStatue statue = OnTile<GrietteStatue>(explorer);
		statue.restoredAnimation = Anim();
		statue.restorationAnimation = Anim(statue.OnBuildingAnimationDone);

		Assert.True(Press(explorer, nameof(HubStatueProcessor.StartPlaying)));
		PlayNotes(Notes(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE).Take(6));
		Assert.True(s.hasFlag("G1"));
		Assert.False(scene.sheet.gameObject.activeSelf);
		Frames(30);
		Assert.True(statue.restoredAnimation.enabled);
		Assert.True(scene.sheet.gameObject.activeSelf);
		Assert.Equal(Notes(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST).Select(n => scene.spellPlayMenu.colorCodes[n]), scene.sheet.notes.Select(n => n.color));
		Assert.False(Press(explorer, nameof(HubStatueProcessor.StartPlaying)));

		int gold = s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);
		IslandTileStruct musician = Dock("coldwild_griette_musician");
		statue = OnTile<GrietteStatue>(musician);
		statue.restoredAnimation = Anim();
		statue.restorationAnimation = Anim(statue.OnBuildingAnimationDone);
		Assert.True(Press(musician, nameof(HubStatueProcessor.StartPlaying)));
		PlayNotes(Notes(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST));
		Frames(30);
		Assert.True(s.hasFlag("G4") && s.hasFlag("S5"));
		Assert.Equal(gold + 3500, s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));
		Assert.True(scene.itemMenu.gameObject.activeSelf);
	}
}
