/*
 * Keeps a cursor into the note sequence, between an inclusive start bound and end bound.
 * StartPlaying sets the cursor, shows the sheet with every note visible and opens the carrot menu
 * with this object as its input receiver. Each RegisterInput checks one note, marks it as played
 * and moves on. Finish hides the menu and calls exactly one of the two callbacks. HoldupPlay and
 * ContinuePlay block and restore input without moving the cursor.
 */
using UnityEngine;

// Playing a decoded note sequence on the carrot minigame buttons: every note must be played in order,
// a wrong note or cancelling ends the attempt
public class SpellPlaying : MonoBehaviour, CarrotMinigameMenu.ButtonPressRegisterer
{
	public delegate void OnNotePlayed(int noteIdx);

	public Color[] colorCodes;
	public SoundSheet sheet;
	public AudioClip[] noteClips;
	public Color playedNoteColor = Color.white;

	private int[] sequence;
	private int startIndex;
	private int endIndex;
	private int currentIndex;
	private int notesPerBar;
	private Util.VoidCallback onSuccess;
	private Util.VoidCallback onFailure;
	private OnNotePlayed onNotePlayed;
	private bool playing;
	private bool onHold;

	public void StartPlaying(int[] targetSequence, Sprite sheetSprite, Util.VoidCallback _onSuccess, Util.VoidCallback _onFailure, Vector2 noteLocation, float yDelta, int fromBound, int toBound, int rhythmAmount, string header, OnNotePlayed _onNotePlayed)
	{
		sequence = targetSequence;
		// A negative bound means the whole sequence: fromBound -1 starts at index 0, and toBound
		// -1 ends at the last index.
		startIndex = fromBound < 0 ? 0 : fromBound;
		endIndex = toBound < 0 ? sequence.Length - 1 : toBound;
		currentIndex = startIndex;
		notesPerBar = rhythmAmount;
		onSuccess = _onSuccess;
		onFailure = _onFailure;
		onNotePlayed = _onNotePlayed;
		onHold = false;
		playing = true;
		sheet.gameObject.SetActive(true);
		// Passing the sheet's current anchored position with closable false keeps the sheet where
		// it stands and hides its close button. Each line of notes holds rhythmAmount notes.
		sheet.Init(colorCodes, sequence, false, sheetSprite, noteLocation, yDelta, rhythmAmount, header, (sheet.transform as RectTransform).anchoredPosition, false);
		CarrotMinigameMenu.carrotMenu.Show(colorCodes, this);
	}

	public void RegisterInput(int num)
	{
		if (!playing || onHold)
			return;
		// The pressed note's clip plays before the check, so a wrong note is still heard before
		// the attempt fails.
		MusicHandler.currentHandler.PlayAudio(noteClips[num]);
		if (num != sequence[currentIndex])
		{
			Finish(false);
			return;
		}
		sheet.notes[currentIndex].color = playedNoteColor;
		currentIndex++;
		// endIndex is inclusive, so success comes right after the note at endIndex is played.
		if (currentIndex > endIndex)
		{
			Finish(true);
		}
		else if (onNotePlayed != null)
		{
			// Reports the bar reached so far. With startIndex 0, notesPerBar 4 and currentIndex 5,
			// it passes 1. The final note goes to Finish instead, so it is never reported here.
			onNotePlayed((currentIndex - startIndex) / notesPerBar);
		}
	}

	public void CancelInput()
	{
		if (playing)
		{
			Finish(false);
		}
	}

	// the sheet is taken away while something else happens (a tree growing in the garden)
	public void HoldupPlay()
	{
		onHold = true;
		CarrotMinigameMenu.carrotMenu.DisableInput();
	}

	public void ContinuePlay()
	{
		onHold = false;
		CarrotMinigameMenu.carrotMenu.EnableInput();
	}

	private void Finish(bool success)
	{
		// Cleared first, so any later input or CancelInput does nothing once the attempt has
		// ended.
		playing = false;
		CarrotMinigameMenu.carrotMenu.Hide();
		MusicHandler.currentHandler.PlayAudio(success ? MusicHolder.instance.successSound : MusicHolder.instance.failSound);
		if (success)
		{
			onSuccess();
		}
		else
		{
			onFailure();
		}
	}
}
