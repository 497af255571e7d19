/*
 * Plays the duduk note puzzles on special islands using the puzzle-island helpers: tapping a
 * building, choosing a localized option and clicking note buttons. Progress is held in session
 * flags: tests add flags to set up a state and assert flags afterwards. Note sequences come from
 * LocalMapScene.GetNoteSequence, and a shown sheet is checked by mapping each note to the spell
 * menu's colour code.
 */
using System.Linq;
using Xunit;
using static LocalMapScene;

public class NotePuzzleTests : PuzzleIslandTest
{
	private static int[] Notes(NOTE_SEQUENCE_TYPE type) => GetNoteSequence(type);

	[Fact]
	public void Playing_the_decoded_scroll_on_the_giant_hands_restores_them_and_a_wrong_note_fails()
	{
		IslandTileStruct hands = At("coldwild_hands");
		Open();
		GiantArms arms = On<GiantArms>(hands);
		Tap(hands);
		// Without the AD flag the play option is not offered at all.
		Assert.Null(Option(T("play_duduk")));
		Choose(T("cancel_interaction"));
		Session.flagList.Add("AD");

		Tap(hands);
		Choose(T("play_duduk"));
		Assert.True(Scene.spellPlayMenu.gameObject.activeSelf);
		// Adding 1 modulo 4 turns the correct first note into a different button, so the first
		// press is wrong. For example, a tune starting with note 3 gets note 0.
		PlayNotes(new[] { (Notes(NOTE_SEQUENCE_TYPE.HANDS)[0] + 1) % 4 });
		Assert.False(Session.hasFlag("HR"));
		Assert.False(Scene.spellPlayMenu.gameObject.activeSelf);
		// A failed tune closes the menu and lets the player leave without setting HR.
		Assert.True(Scene.canLeave);

		Tap(hands);
		Choose(T("play_duduk"));
		PlayNotes(Notes(NOTE_SEQUENCE_TYPE.HANDS));
		Assert.True(Session.hasFlag("HR"));
		Assert.True(Scene.canLeave);
		// Waiting for the idle animation lets the restore play out before the next tap.
		PlayUntil(() => arms.idleAnimation.enabled);
		Assert.False(arms.buildingAnimation.enabled);
		Tap(hands);
		Assert.Null(Option(T("play_duduk")));
		// Restored hands replace the duduk option with the battery giveout.
		Assert.NotNull(Option(T("start_battery_giveout")));
	}

	[Fact]
	public void The_giants_decode_each_scroll_for_5_20_and_80_gems_and_show_its_notes()
	{
		Session.flagList.Add("10");
		Session.SetPlayerShip(ShipGenerator.GenerateShip(ShipData.SHIP_TYPE.MEDIUM)); // room for 80 gems, 10 a stack
		IslandTileStruct giants = At("coldwild_giants");
		Open();
		var scrolls = new[] { ("SA", "AD", 5, NOTE_SEQUENCE_TYPE.HANDS), ("SB", "BD", 20, NOTE_SEQUENCE_TYPE.STATUE_ONE), ("SC", "CD", 80, NOTE_SEQUENCE_TYPE.BOTANICAL) };
		foreach ((string found, string decoded, int gems, NOTE_SEQUENCE_TYPE type) in scrolls)
		{
			Session.flagList.Add(found);
			// One gem short of the price, decoding is refused with a toast and sets no flag. The
			// next gem makes the amount exact, so decoding leaves zero gems.
			Stow("res_gem", gems - 1);
			Tap(giants);
			Choose(T("decode_scroll"));
			Assert.Equal(T("not_enough_gems_to_decode"), Toast);
			Assert.False(Session.hasFlag(decoded));
			Stow("res_gem", 1);
			Choose(T("decode_scroll"));
			Assert.True(Session.hasFlag(decoded));
			Assert.Equal(0, Cargo("res_gem"));
			Assert.True(Scene.sheet.gameObject.activeSelf);
			// The sheet shows the decoded tune as colours, one per note and in the same order.
			Assert.Equal(Notes(type).Select(n => Scene.spellPlayMenu.colorCodes[n]), Scene.sheet.notes.Select(n => n.color));
			Dismiss(Scene.sheet);
		}
		Tap(giants);
		// Once all three scrolls are decoded, nothing is left to decode.
		Assert.Null(Option(T("decode_scroll")));
	}

	[Fact]
	public void The_third_restored_statue_reveals_the_fourth_scroll_and_the_fourth_pays_out()
	{
		// With G2 and G3 already set, restoring this statue, which sets G1, makes it the third
		// one.
		Session.flagList.AddRange(new[] { "BD", "G2", "G3" });
		IslandTileStruct explorer = At("coldwild_griette_explorer");
		Open();
		Tap(explorer);
		Choose(T("play_duduk"));
		// Only the first six notes of the statue tune are played here.
		PlayNotes(Notes(NOTE_SEQUENCE_TYPE.STATUE_ONE).Take(6));
		Assert.True(Session.hasFlag("G1"));
		PlayUntil(() => Scene.sheet.gameObject.activeSelf);
		Assert.True(On<GrietteStatue>(explorer).restoredAnimation.enabled);
		Assert.Equal(Notes(NOTE_SEQUENCE_TYPE.STATUE_LAST).Select(n => Scene.spellPlayMenu.colorCodes[n]), Scene.sheet.notes.Select(n => n.color));
		Dismiss(Scene.sheet);
		Tap(explorer);
		Assert.Null(Option(T("play_duduk")));

		int gold = Gold;
		IslandTileStruct musician = At("coldwild_griette_musician");
		Open();
		Tap(musician);
		Choose(T("play_duduk"));
		PlayNotes(Notes(NOTE_SEQUENCE_TYPE.STATUE_LAST));
		PlayUntil(() => Scene.itemMenu.gameObject.activeSelf);
		Assert.True(Session.hasFlag("G4") && Session.hasFlag("S5"));
		// The last statue pays 3500 gold on top of setting G4 and S5.
		Assert.Equal(gold + 3500, Gold);
	}
}
