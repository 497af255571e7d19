using UnityEngine;
using UnityEngine.UI;

// One skill of the captain: spends a spare skill point on it (only while visiting the giants)
public class SkillUpgradeButton : MonoBehaviour, ObserverEngine.ObserverListener
{
	public const string SKILL_CHANNEL = "EXP_GAINED";

	public string skillKey;
	// the skill that must be learned first, empty when there is none
	public string requiredSkillKey;
	// one mark per level, so their count is the skill's maximum level
	public Image[] levelMarks;
	public Color learnedColor = Color.white;
	public Color notLearnedColor = new Color(1f, 1f, 1f, 0.25f);
	public Button button;

	private bool canLearn;

	private void Awake()
	{
		SingletonTemplate<ObserverEngine>.instance.AddListener(SKILL_CHANNEL, this);
	}

	public void Init(bool visitingGiants)
	{
		canLearn = visitingGiants;
		Refresh();
	}

	public void Refresh()
	{
		UnlockableSkill skill = Profile.getInstance().activeSession.captain.gameSkills.getSkill(skillKey);
		for (int i = 0; i < levelMarks.Length; i++)
		{
			levelMarks[i].color = i < skill.level ? learnedColor : notLearnedColor;
		}
		button.interactable = canLearn && CanUpgrade();
	}

	public bool CanUpgrade()
	{
		Captain captain = Profile.getInstance().activeSession.captain;
		if (captain.GetSparePoints() <= 0 || captain.gameSkills.getSkill(skillKey).level >= levelMarks.Length)
			return false;
		return requiredSkillKey == string.Empty || captain.gameSkills.getSkill(requiredSkillKey).level > 0;
	}

	public void Upgrade()
	{
		if (!canLearn || !CanUpgrade())
		{
			MusicHolder.instance.PlayButtonCancel();
			return;
		}
		Profile.getInstance().activeSession.captain.gameSkills.getSkill(skillKey).level++;
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.purchaseDoneSound, 1f, 1f, 1f, true, false, false, false, 0.1f);
		SingletonTemplate<ObserverEngine>.instance.SendGameMessage(SKILL_CHANNEL, new ObserverEngine.ObserverMessage("skill_learned"));
	}

	public void Receive(ObserverEngine.ObserverMessage message)
	{
		if (gameObject.activeInHierarchy)
		{
			Refresh();
		}
	}
}
