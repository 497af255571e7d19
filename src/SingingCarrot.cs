/*
 * SingMe opens the carrot minigame menu and starts the first song. Each song plays as a DOTween
 * sequence with input disabled, then RegisterInput checks the player's notes one by one. Finish
 * runs on a wrong note, a cancel or the last song. It grants the carrot faction the reputation
 * gathered from fully repeated songs and calls the completion callback, so SingMe must have been
 * called before.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

// The carrot sings a random song that the player repeats on the carrot minigame buttons.
// Each repeated song earns carrot reputation and the next song is one note longer; a wrong note ends the singing.
public class SingingCarrot : MonoBehaviour, CarrotMinigameMenu.ButtonPressRegisterer
{
	public delegate void OnComplete();

	public const string CARROT_FACTION = "coldwild_carrot";
	public const int REPUTATION_PER_NOTE = 2;
	public const float NOTE_DELAY = 0.6f;

	public Color[] noteColors;
	public AudioClip[] noteClips;
	public SpriteRenderer noteBubble;
	public GameObject sleepingCarrot;
	public GameObject awakeCarrot;

	private OnComplete onComplete;
	private List<int> song = new List<int>();
	private int songLength;
	private int songsLeft;
	private int inputIndex;
	private int reputationEarned;
	private bool singing;
	private bool listening;

	private void Start()
	{
		GameSession session = Profile.getInstance().activeSession;
		// In a campaign the carrot starts asleep until the session has flag "12"; outside a
		// campaign it is always awake.
		bool asleep = session.isCampaign() && !session.hasFlag("12");
		sleepingCarrot.SetActive(asleep);
		awakeCarrot.SetActive(!asleep);
		noteBubble.enabled = false;
	}

	public void WakeUp()
	{
		sleepingCarrot.SetActive(false);
		awakeCarrot.SetActive(true);
		MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound);
	}

	public void SingMe(OnComplete _onComplete, int _songLength, int songAmount)
	{
		onComplete = _onComplete;
		songLength = _songLength;
		songsLeft = songAmount;
		reputationEarned = 0;
		singing = true;
		CarrotMinigameMenu.carrotMenu.Show(noteColors, this);
		SingNewSong();
	}

	private void SingNewSong()
	{
		listening = false;
		inputIndex = 0;
		song.Clear();
		for (int i = 0; i < songLength; i++)
		{
			// Random.Range with ints excludes the upper bound, so notes run from 0 to
			// noteColors.Length - 1 and noteClips needs at least that many entries.
			song.Add(Random.Range(0, noteColors.Length));
		}
		CarrotMinigameMenu.carrotMenu.DisableInput();
		Sequence singSequence = DOTween.Sequence();
		for (int i = 0; i < song.Count; i++)
		{
			// Copied per iteration so each callback sings its own note.
			int note = song[i];
			singSequence.AppendInterval(NOTE_DELAY).AppendCallback(delegate
			{
				SingNote(note);
			});
		}
		// A final pause comes before listening, so a 3-note song takes 4 * 0.6 = 2.4 seconds until
		// input is enabled.
		singSequence.AppendInterval(NOTE_DELAY).OnComplete(delegate
		{
			noteBubble.enabled = false;
			listening = true;
			CarrotMinigameMenu.carrotMenu.EnableInput();
		});
	}

	private void SingNote(int note)
	{
		noteBubble.enabled = true;
		noteBubble.color = noteColors[note];
		MusicHandler.currentHandler.PlayAudio(noteClips[note]);
	}

	public void RegisterInput(int num)
	{
		if (!singing || !listening)
			return;
		// The pressed note is played before it is checked, so wrong notes are heard too.
		MusicHandler.currentHandler.PlayAudio(noteClips[num]);
		if (num != song[inputIndex])
		{
			Finish();
			return;
		}
		inputIndex++;
		if (inputIndex == song.Count)
		{
			// Reputation is added per finished song, e.g. songs of 3 and 4 notes give 6 + 8 = 14,
			// and it is kept if a later song fails.
			reputationEarned += song.Count * REPUTATION_PER_NOTE;
			songsLeft--;
			if (songsLeft > 0)
			{
				songLength++;
				SingNewSong();
			}
			else
			{
				Finish();
			}
		}
	}

	public void CancelInput()
	{
		if (singing)
		{
			Finish();
		}
	}

	private void Finish()
	{
		singing = false;
		listening = false;
		noteBubble.enabled = false;
		CarrotMinigameMenu.carrotMenu.Hide();
		// With no completed song the fail sound plays and no reputation is given.
		if (reputationEarned > 0)
		{
			MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound);
			FactionRelationship.Faction carrot = Profile.getInstance().activeSession.currentMap.factions.availableFactions[CARROT_FACTION];
			FactionRelationship.Faction.ReputationIncreaseResult result = carrot.IncreaseReputation(reputationEarned);
			// The panel is shown only when the faction actually gained reputation.
			if (result.amount > 0)
			{
				FactionPanel.activeFactionPanel.Show(string.Format(TranslationHandler.Translate("reputation_rank"), carrot.factionName, TranslationHandler.Translate(result.repLevel.relationshipLevelNameKey)), 3f, result, true);
			}
		}
		else
		{
			MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.failSound);
		}
		onComplete();
	}
}
