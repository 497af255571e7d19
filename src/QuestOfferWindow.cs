/*
 * Shows a quest's name, description, rewards, character portrait and line, then slides in the
 * choice menu; Accept or Decline slides it back to HiddenPos. actionTaken is reset by each Show
 * and keeps a second click from acting while the window closes.
 */
using TMPro;
using UnityEngine;

// Offers a quest: accepting adds it to the session's quest list, declining leaves it where it was
public class QuestOfferWindow : MonoBehaviour
{
	private static readonly Vector2 HiddenPos = new Vector2(0f, -1024f);

	public GamepadMultiRowMenu choiceMenu;
	public QuestDataDisplay questInfo;
	public TextMeshProUGUI expReward;
	public CharacterPortrait charPortrait;
	public TextMeshProUGUI charLine;

	private QuestGenerator.Quest offeredQuest;
	private bool actionTaken;

	public void Show(QuestGenerator.Quest quest)
	{
		offeredQuest = quest;
		actionTaken = false;
		gameObject.SetActive(true);
		questInfo.Init(quest.GetName(), quest.GetDescription(), quest.goldReward, quest.ticketReward);
		expReward.text = quest.expReward.ToString();
		charPortrait.Show(quest.GetCharName());
		// An empty character line stays empty rather than being passed to the translator.
		charLine.text = quest.GetCharLine() == string.Empty ? string.Empty : TranslationHandler.Translate(quest.GetCharLine());
		MenuManager.OpenWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, HiddenPos, null);
	}

	public void Accept()
	{
		if (actionTaken)
			return;
		GameSession session = Profile.getInstance().activeSession;
		// When the session refuses the quest, a toast asks the player to finish one first. The
		// window stays open and actionTaken stays false, so the player can still accept or
		// decline.
		if (!session.AddQuest(offeredQuest))
		{
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("complete_quest_first"), false, false);
			return;
		}
		MusicHolder.instance.PlayButtonConfirm();
		SingletonTemplate<ObserverEngine>.instance.SendGameMessage(QuestGenerator.QUEST_CHANNEL, new ObserverEngine.ObserverMessage(QuestGenerator.QUEST_ACCEPTED_KEY));
		// Captured locally so the closing callback animates this quest even if Show replaces
		// offeredQuest before the slide ends.
		QuestGenerator.Quest quest = offeredQuest;
		Close(delegate
		{
			QuestAnimator.AnimateQuestStart(quest);
			if (quest is QuestGenerator.MultiLayerQuest multiLayerQuest)
				QuestAnimator.OnQuestStartProcessor(multiLayerQuest.specialIndex);
		});
	}

	public void Decline()
	{
		if (actionTaken)
			return;
		MusicHolder.instance.PlayButtonCancel();
		Close();
	}

	private void Close(MenuManager.OnActionCallback onClosed = null)
	{
		actionTaken = true;
		// Input stays off during the slide-out as well.
		choiceMenu.interactable = false;
		MenuManager.CloseWithOverlay(gameObject, choiceMenu.gameObject, choiceMenu, HiddenPos, onClosed);
	}
}
