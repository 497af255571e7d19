using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// A music sheet: the notes of a sequence laid out in lines over the scroll sprite, hidden until decoded
public class SoundSheet : MonoBehaviour
{
	public const float REVEAL_DELAY = 0.1f;

	public Vector2 DEFAULT_NOTE_POSITIONS = new Vector2(110f, -212f);
	// distance between two notes of a line (x) and between two lines (y)
	public Vector2 noteSpacing = new Vector2(34f, -40f);
	public GamepadMultiRowMenu fakeMenu;
	public Image sheetImage;
	public TextMeshProUGUI header;
	public GameObject notePrefab;
	public RectTransform noteContainer;
	public GameObject closeButton;
	public Color hiddenNoteColor = Color.gray;

	[HideInInspector]
	public List<Image> notes = new List<Image>();
	private Color[] colorCodes;
	private int[] sequence;

	public void Init(Color[] _colorCodes, int[] _sequence, bool hidden, Sprite sheetSprite, Vector2 firstNotePosition, float yGap, int notesPerLine = 8, string headerText = "", Vector2 sheetPosition = default(Vector2), bool closable = true)
	{
		colorCodes = _colorCodes;
		sequence = _sequence;
		sheetImage.sprite = sheetSprite;
		header.text = headerText;
		closeButton.SetActive(closable);
		if (!closable)
		{
			(transform as RectTransform).anchoredPosition = sheetPosition;
		}
		Util.ReturnAllChildren(noteContainer);
		notes.Clear();
		for (int i = 0; i < sequence.Length; i++)
		{
			Image note = ColdwildPoolManager.Create(notePrefab, Vector3.zero, Quaternion.identity).GetComponent<Image>();
			note.transform.SetParent(noteContainer);
			note.transform.localScale = Vector3.one;
			note.rectTransform.anchoredPosition = firstNotePosition + new Vector2((i % notesPerLine) * noteSpacing.x, (i / notesPerLine) * (noteSpacing.y - yGap));
			note.color = hidden ? hiddenNoteColor : colorCodes[sequence[i]];
			notes.Add(note);
		}
	}

	// decoding: the hidden notes take their colors one after another
	public void Reveal()
	{
		Sequence revealSequence = DOTween.Sequence();
		for (int i = 0; i < notes.Count; i++)
		{
			int idx = i;
			revealSequence.AppendInterval(REVEAL_DELAY).AppendCallback(delegate
			{
				notes[idx].color = colorCodes[sequence[idx]];
			});
		}
	}

	public void Close()
	{
		MenuManager.AttemptClose(fakeMenu);
		gameObject.SetActive(false);
	}
}
