/*
 * Types a string out one character at a time into whichever text component is assigned, preferring
 * the UI one. Init clears the text and queues the string. Update then appends characters at
 * charDelay intervals. After the last character, a DOTween sequence waits half a second, then
 * disables the object and calls onDone if either was requested.
 */
using TMPro;
using UnityEngine;
using DG.Tweening;

public class GraduallyFillingText : MonoBehaviour {
	public delegate void OnDone();

	private float charDelay = 0.0625f;
	private int activeSymbol;
	private string plannedText;
	private float lastCharPostedTime;
	private float defaultCharDelay = 0.0625f;
	public TextMeshProUGUI message;
	public TextMeshPro messageOnSprite;
	private bool disableOnDone;
	private GraduallyFillingText.OnDone onDone;
	public GraduallyFillingText opposingText;

	public void Init(string _plannedText, bool _disableOnDone = false, GraduallyFillingText.OnDone _onDone = null, float _charDelay = 0.0625f) {
		this.activeSymbol = 0;
		this.plannedText = _plannedText;
		this.SetText(string.Empty);
		this.charDelay = _charDelay;
		this.disableOnDone = _disableOnDone;
		this.onDone = _onDone;
	}

	private void AddToText(char c) {
		if(this.message != null) {
			this.message.text = this.message.text + c;
		} else if(this.messageOnSprite != null) {
			this.messageOnSprite.text = this.messageOnSprite.text + c;
		}
	}

	private void SetText(string txt) {
		if(this.message != null) {
			this.message.text = txt;
		} else if(this.messageOnSprite != null) {
			this.messageOnSprite.text = txt;
		}
	}

	private void Update() {
		if(this.plannedText != null && this.activeSymbol < this.plannedText.Length) {
			this.lastCharPostedTime += Time.deltaTime;
			// Time accumulates across frames and the leftover carries over. A frame longer than
			// charDelay posts several characters in one pass of the loop.
			while(this.lastCharPostedTime > this.charDelay && this.activeSymbol < this.plannedText.Length) {
				this.AddToText(this.plannedText[this.activeSymbol]);
				this.lastCharPostedTime -= this.charDelay;
				if(this.plannedText[this.activeSymbol] == '.' || this.plannedText[this.activeSymbol] == ',' || this.plannedText[this.activeSymbol] == '!') {
					// After '.', ',' or '!' the timer is pushed back two extra delays, so the gap
					// becomes three delays. At the default 0.0625 s, that is about 0.1875 s before
					// the next character.
					this.lastCharPostedTime -= this.charDelay * 2;
				}
				this.activeSymbol++;
				if(activeSymbol >= plannedText.Length) {
					// When neither option is requested, no tween is scheduled once the text
					// completes.
					if(this.disableOnDone || this.onDone != null) {
						DOTween.Sequence().AppendInterval(0.5f).OnComplete(delegate () {
							if(this.disableOnDone) {
								this.gameObject.SetActive(false);
							}
							if(this.onDone != null) {
								this.onDone.Invoke();
							}
						});
					}
				}
			}
		}
	}
}
