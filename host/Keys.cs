// The start's keys: one word a line, read from standard input, pressed on the player's gamepad (Rewired's player 0).
using System;
using Rewired;
using UnityEngine;

public static class Keys
{
	public const string HELP = "Keys, one a line, a number after a word holds it that many frames (right 5), keys joined by + are held together (l1+r1 60): "
		+ "confirm, cancel, up, down, left, right, x, y, pause, r1, r2, l1, l2, scrollup, scrolldown, scrollleft, scrollright, caravan, escape, space; wait [frames]. End of input quits.";

	/// <summary>Presses the keys the line names, held for the frames it gives (one by default); false for a word that is no key.</summary>
	public static bool Press(string line)
	{
		// Only the first word names keys; the second word is the frame count, which Frames reads
		// from the untouched line. For example, "L1+R1 60" is lowercased to "l1+r1 60", then split
		// into l1 and r1, and each is held for 60 frames.
		string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		bool known = true;
		// The &= does not short-circuit, so every listed key is still pressed after an unknown
		// one. For example, "up+foo" presses up and returns false. A blank line yields the empty
		// word, which counts as known.
		foreach (string key in (words.Length > 0 ? words[0] : "").Split('+')) known &= Press(key, Frames(line));
		return known;
	}

	/// <summary>
	/// Sends one key to Rewired player 0 for the given frames. Buttons are pressed, directions set
	/// an axis to plus or minus one, and escape and space go through the keyboard.
	/// </summary>
	private static bool Press(string key, int frames)
	{
		// A Joystick is registered only when the list is empty, so repeated presses add no more.
		if (ReInput.controllers.Joysticks.Count == 0) ReInput.controllers.Joysticks.Add(new Joystick());
		Player player = ReInput.players.GetPlayer(0);
		switch (key)
		{
			case "confirm": player.Press(PlayerInputAxes.GetConfirmButtonName(0), frames); break;
			case "cancel": player.Press(PlayerInputAxes.GetCancelButtonName(), frames); break;
			case "x": player.Press(PlayerInputAxes.GetXSpecialButtonName(), frames); break;
			case "y": player.Press(PlayerInputAxes.GetYSpecialButtonName(), frames); break;
			case "pause": player.Press(PlayerInputAxes.GetPauseButtonName(), frames); break;
			case "r1": player.Press(PlayerInputAxes.GetR1SpecialName(), frames); break;
			case "r2": player.Press(PlayerInputAxes.GetR2SpecialName(), frames); break;
			case "l1": player.Press(PlayerInputAxes.GetL1SpecialName(), frames); break;
			case "l2": player.Press(PlayerInputAxes.GetL2SpecialName(), frames); break;
			case "caravan": player.Press(PlayerInputAxes.GetNewCaravanButtonHotkey(), frames); break;
			// Up and right give +1 and down and left give -1, on the movement axes here and on the
			// scroll axes below.
			case "up": player.SetAxis(PlayerInputAxes.GetVMovementAxis(), 1f, frames); break;
			case "down": player.SetAxis(PlayerInputAxes.GetVMovementAxis(), -1f, frames); break;
			case "left": player.SetAxis(PlayerInputAxes.GetHMovementAxis(), -1f, frames); break;
			case "right": player.SetAxis(PlayerInputAxes.GetHMovementAxis(), 1f, frames); break;
			case "scrollup": player.SetAxis(PlayerInputAxes.GetVScrollAxis(), 1f, frames); break;
			case "scrolldown": player.SetAxis(PlayerInputAxes.GetVScrollAxis(), -1f, frames); break;
			case "scrollleft": player.SetAxis(PlayerInputAxes.GetHScrollAxis(), -1f, frames); break;
			case "scrollright": player.SetAxis(PlayerInputAxes.GetHScrollAxis(), 1f, frames); break;
			case "escape": Input.PressKey(KeyCode.Escape, frames); break;
			case "space": Input.PressKey(KeyCode.Space, frames); break;
			// Wait and the empty word press nothing; the caller's frame play supplies the pause.
			case "wait": case "": break;
			// An unknown word presses nothing and makes the whole line report false.
			default: return false;
		}
		return true;
	}

	/// <summary>The frames the line holds its key (or waits): the number after the word, else one.</summary>
	public static int Frames(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A missing, non-numeric, zero or negative count gives 1. For example, "right 5" gives 5,
		// while "right -2" and "right x" both give 1. Any word after the second is ignored.
		return words.Length > 1 && int.TryParse(words[1], out int n) && n > 0 ? n : 1;
	}
}
