/*
 * Checks captain experience and the skill window opened at the giants: levels give spare points,
 * each point buys one skill level, and the buttons follow the points left.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CaptainSkillsTests : IslandTest
{
	private static CharacterSkillWindow Window => ResourceGatheringSceneControls.instance.characterPerkWindow;

	private static SkillUpgradeButton Skill(string key) => Window.GetComponentsInChildren<SkillUpgradeButton>().Single(b => b.skillKey == key);

	[Fact]
	public void Exp_levels_the_captain_and_the_giants_teach_a_skill_for_each_spare_point()
	{
		GameSkills skills = Session.captain.gameSkills;
		Assert.Equal(18, skills.availableSkills.Count);
		// Every distinct static field value of GameSkills must be a key of availableSkills, 18 in
		// all.
		Assert.Equal(18, typeof(GameSkills).GetFields().Where(f => f.IsStatic).Select(f => (int)f.GetValue(null)).Distinct().Count(id => skills.availableSkills.ContainsKey(id)));

		Session.captain.captainExp.GainExp(250);
		// 250 exp gives level 1 with 150 exp carried over and one spare point.
		Assert.Equal((1, 150f, 1), (Session.captain.captainExp.getLevel(), Session.captain.captainExp.getExp(), Session.captain.GetSparePoints()));
		IslandTileStruct giants = Dock(IslandMapStruct.IslandType.Giants, false).tiles[0];
		Open();
		Tap(giants);
		Choose(T("start_learning"));
		SkillUpgradeButton speed = Skill("travel_time"), fuel = Skill("fuel_efficiency");
		Assert.True(speed.button.interactable);
		Assert.False(fuel.button.interactable);
		Key("confirm");
		Assert.Equal(1, skills.GetSkillLevel(GameSkills.SHIP_SPEED_ID));
		Assert.Equal(0, Session.captain.GetSparePoints());
		Assert.False(speed.button.interactable);
		Assert.Equal(Color.white, speed.levelMarks[0].color);

		Session.captain.captainExp.GainExp(300);
		Key("y", "y", "right", "right", "confirm");
		Assert.True(Window.gameObject.activeSelf);
		// After 300 more exp, the reopened window still offers neither button, and confirming
		// changes nothing, leaving one point spare.
		Assert.False(speed.button.interactable || fuel.button.interactable);
		Key("confirm");
		Assert.Equal(1, skills.GetSkillLevel(GameSkills.SHIP_SPEED_ID));
		Assert.Equal(1, Session.captain.GetSparePoints());
	}
}
