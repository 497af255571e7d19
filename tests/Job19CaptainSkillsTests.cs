using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Job19CaptainSkillsTests : DockedIslandTest
{
	private SkillUpgradeButton SkillButton(string skill, string required, int maxLevel)
	{
		SkillUpgradeButton button = Make<SkillUpgradeButton>();
		button.transform.SetParent(ResourceGatheringSceneControls.instance.characterPerkWindow.transform, false);
		button.skillKey = skill;
		button.requiredSkillKey = required;
		button.levelMarks = Enumerable.Range(0, maxLevel).Select(i => new GameObject("Mark").AddComponent<Image>()).ToArray();
		return button;
	}

	[Fact]
	public void Exp_levels_the_captain_and_the_giants_teach_a_skill_for_each_spare_point()
	{
		GameSession s = StartCampaign();
		GameSkills skills = s.captain.gameSkills;
		Assert.Equal(18, skills.availableSkills.Count);
		Assert.Equal(18, typeof(GameSkills).GetFields().Where(f => f.IsStatic).Select(f => (int)f.GetValue(null)).Distinct().Count(id => skills.availableSkills.ContainsKey(id)));

		s.captain.captainExp.GainExp(250);
		Assert.Equal((1, 150f, 1), (s.captain.captainExp.getLevel(), s.captain.captainExp.getExp(), s.captain.GetSparePoints()));
		Dock(IslandWith("coldwild_giants"));
		SkillUpgradeButton speed = SkillButton("travel_time", string.Empty, 2);
		SkillUpgradeButton fuel = SkillButton("fuel_efficiency", "travel_time", 2);
		Choose(Processor<GiantProcessor>("coldwild_giants"), "StartLearning");
		Assert.True(speed.button.interactable);
		Assert.False(fuel.button.interactable);
		fuel.Upgrade();
		Assert.Equal(0, skills.GetSkillLevel(GameSkills.FUEL_EFFICIENCY_ID));
		speed.Upgrade();
		Assert.Equal(1, skills.GetSkillLevel(GameSkills.SHIP_SPEED_ID));
		Assert.Equal(0, s.captain.GetSparePoints());
		speed.Upgrade();
		Assert.Equal(1, skills.GetSkillLevel(GameSkills.SHIP_SPEED_ID));
		Assert.Equal(Color.white, speed.levelMarks[0].color);

		s.captain.captainExp.GainExp(300);
		ResourceGatheringSceneControls.instance.characterPerkWindow.Show(false);
		fuel.Upgrade();
		Assert.Equal(0, skills.GetSkillLevel(GameSkills.FUEL_EFFICIENCY_ID));
		Assert.Equal(1, s.captain.GetSparePoints());
	}
}
