/*
 * Runs a tabbed in-game journal menu with five pages: quests, win conditions, letters, special
 * items and tradeable resources. Show opens the panel and builds the page for currentMode.
 * SetMode, the Switch methods and the MoveGameMode methods change the page, and every change goes
 * through Refresh, which resets the tab sprites and info panels and then calls one page builder.
 * Each builder pulls buttons from ColdwildPoolManager, parents them to questListContainer and adds
 * them to the GamepadMultiRowMenu by row, ending with a cancel or close button. Hover, select and
 * click callbacks call Refresh again with forced row and column indices, so the page is rebuilt
 * and the chosen entry's details fill the info panel.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class QuestList : MonoBehaviour
{
	/// <summary>
	/// Polled every frame, and only on the Quests and Letters pages: holding R1 scrolls the active
	/// page toward the top and R2 toward the bottom. inputHandler is assigned only in Show, so
	/// these pages rely on Show having run first.
	/// </summary>
	private void Update()
	{
		if (this.currentMode == QuestList.Mode.Quests || this.currentMode == QuestList.Mode.Letters)
		{
			if (this.inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
			{
				this.ScrollGamepad(-1f);
			}
			else if (this.inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
			{
				this.ScrollGamepad(1f);
			}
		}
	}

	/// <summary>
	/// ScrollDown and ScrollUp hand the current activeRect and the amount unchanged to Util; the
	/// amount defaults to a tenth.
	/// </summary>
	public void ScrollDown(float amount = 0.1f)
	{
		Util.ScrollDown(this.activeRect, amount);
	}

	public void ScrollUp(float amount = 0.1f)
	{
		Util.ScrollUp(this.activeRect, amount);
	}

	public void ScrollGamepad(float scrollDir)
	{
		// Moves by SCROLL_SPEED scaled by frame time, and a negative direction raises y, which is
		// the top of a ScrollRect. Example: y 0.8, deltaTime 0.02 and dir 1 give 0.8 - 0.5 * 0.02
		// = 0.79.
		float scrollPosition = this.activeRect.normalizedPosition.y - QuestList.SCROLL_SPEED * Time.deltaTime * scrollDir;
		// Clamping keeps the position in 0..1, so holding a trigger at either end just stays
		// there.
		if (scrollPosition < 0f)
		{
			scrollPosition = 0f;
		}
		else if (scrollPosition > 1f)
		{
			scrollPosition = 1f;
		}
		// x is reset to 0 on each call; only y carries the scroll.
		this.activeRect.normalizedPosition = new Vector2(0f, scrollPosition);
	}

	/// <summary>
	/// Steps one page back through the Mode order, wrapping from Quests, the first value, to Notes,
	/// the last real page before Last.
	/// </summary>
	public void MoveGameModeUp()
	{
		if (this.currentMode == QuestList.Mode.Quests)
		{
			this.SetMode(QuestList.Mode.Notes);
		}
		else
		{
			// The decrement happens first; SetMode then assigns the same value again and rebuilds
			// the page.
			this.currentMode--;
			this.SetMode(this.currentMode);
		}
	}

	/// <summary>
	/// Steps forward, and Last is only a sentinel, so reaching it wraps. Example: Notes (4) becomes
	/// Last (5), which is &gt;= Last, so Quests is shown.
	/// </summary>
	public void MoveGameModeDown()
	{
		this.currentMode++;
		if (this.currentMode >= QuestList.Mode.Last)
		{
			this.SetMode(QuestList.Mode.Quests);
		}
		else
		{
			this.SetMode(this.currentMode);
		}
	}

	public void Show()
	{
		// The selection indicator is hidden at scale zero while the panel opens; the callback
		// given to OpenWithOverlay restores its scale and refreshes it.
		this.menu.selectionIndicator.transform.localScale = Vector3.zero;
		// Player 0 is the only input source Update reads.
		this.inputHandler = ReInput.players.GetPlayer(0);
		MenuManager.OpenWithOverlay(base.gameObject, this.menu.gameObject, this.menu, new Vector2(0f, -1500f), delegate()
		{
			this.menu.selectionIndicator.transform.localScale = Vector3.one;
			this.menu.RefreshIndicator();
		});
		// currentMode is not reset here, so reopening shows the page that was last viewed, with no
		// forced selection.
		this.Refresh(-1, -1);
	}

	/// <summary>
	/// Puts all five tab buttons back on their normal sprite and hides the three info panels; the
	/// page chosen in Refresh then re-enables only what it needs.
	/// </summary>
	private void ResetButtonStates()
	{
		this.winconditionButton.image.sprite = this.winconditionNormal;
		this.questListButton.image.sprite = this.questListNormal;
		this.noteButton.image.sprite = this.noteNormal;
		this.letterButton.image.sprite = this.letterNormal;
		this.itemButton.image.sprite = this.itemNormal;
		this.questInfo.gameObject.SetActive(false);
		this.goalInfo.gameObject.SetActive(false);
		this.plainInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the current page from scratch. forceYIndex and forceXIndex pick the row and column
	/// to select and describe, with -1 meaning none; the Quests and goals pages use only the row.
	/// </summary>
	private void Refresh(int forceYIndex = -1, int forceXIndex = -1)
	{
		// The sound sheet starts hidden; only the special-items builder turns it back on, and only
		// for certain entries.
		this.soundSheet.gameObject.SetActive(false);
		// The menu's buttons are cleared before any builder adds the new page's buttons.
		this.menu.ClearButtons(true, true);
		this.ResetButtonStates();
		switch (this.currentMode)
		{
		case QuestList.Mode.Quests:
			this.pageName.text = TranslationHandler.Translate("quest_list");
			this.questListButton.image.sprite = this.questListPressed;
			// The Quests, Letters and Notes pages each point activeRect at their own ScrollRect
			// and jump to the top (y = 1). The GameGoals and SpecialItems pages leave activeRect
			// as it was, so scrolling acts on whichever rect was assigned last.
			this.activeRect = this.questRect;
			this.activeRect.normalizedPosition = new Vector2(0f, 1f);
			this.RefreshQuests(forceYIndex);
			return;
		case QuestList.Mode.GameGoals:
			this.winconditionButton.image.sprite = this.winconditionPressed;
			this.pageName.text = TranslationHandler.Translate("goal_list");
			this.RefreshGoals(forceYIndex);
			return;
		case QuestList.Mode.Letters:
			this.letterButton.image.sprite = this.letterPressed;
			this.pageName.text = TranslationHandler.Translate("letter_list");
			// The Letters and Notes pages share plainTextRect.
			this.activeRect = this.plainTextRect;
			this.activeRect.normalizedPosition = new Vector2(0f, 1f);
			this.RefreshLetters(forceYIndex, forceXIndex);
			return;
		case QuestList.Mode.SpecialItems:
			this.itemButton.image.sprite = this.itemPressed;
			this.pageName.text = TranslationHandler.Translate("special_item_list");
			this.RefreshSpecialItems(forceYIndex, forceXIndex);
			return;
		case QuestList.Mode.Notes:
			this.noteButton.image.sprite = this.notePressed;
			this.pageName.text = TranslationHandler.Translate("resource_list");
			this.activeRect = this.plainTextRect;
			this.activeRect.normalizedPosition = new Vector2(0f, 1f);
			this.RefreshNotes(forceYIndex, forceXIndex);
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Lays out read letters as a four-column grid, followed by a close button. Unread letters get
	/// no button and do not advance buttonIndex, so grid slots stay contiguous.
	/// </summary>
	private void RefreshLetters(int forceYIndex = -1, int forceXIndex = -1)
	{
		List<Mail> playerMail = Profile.getInstance().activeSession.playerMail;
		// readLetters holds only the letters that got buttons, in grid order, so slot y*4+x maps
		// back to its letter.
		List<Mail> readLetters = new List<Mail>();
		int buttonIndex = 0;
		// One extra pass past the mail count creates the close button.
		for (int i = 0; i < playerMail.Count + 1; i++)
		{
			GameObject gameObject = null;
			if (i < playerMail.Count)
			{
				if (playerMail[i].wasRead)
				{
					gameObject = ColdwildPoolManager.Create(this.letterButtonPrefab, Vector3.zero, Quaternion.identity);
					gameObject.GetComponent<MultirowMenuButton>().buttonHovered = new MultirowMenuButton.ButtonPressed(this.OnHoverLetter);
					gameObject.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.OnClickLetter);
					gameObject.GetComponent<MultirowMenuButton>().buttonSelected = new MultirowMenuButton.ButtonPressed(this.OnHoverLetter);
					readLetters.Add(playerMail[i]);
					// The label is the sender name, looked up through Mail.LETTER_VARIANTS by the
					// mail's key.
					gameObject.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[playerMail[i].key].from_name);
				}
			}
			else
			{
				gameObject = ColdwildPoolManager.Create(this.closeItemButtonPrefab, Vector3.zero, Quaternion.identity);
				gameObject.GetComponent<MultirowMenuButton>().buttonHovered = null;
				gameObject.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.CloseMenu);
			}
			if (gameObject != null)
			{
				gameObject.transform.SetParent(this.questListContainer);
				gameObject.transform.localScale = Vector3.one;
				// Column is buttonIndex % 4 and row is buttonIndex / 4, both 64 px apart. Example:
				// buttonIndex 5 is column 1, row 1, placed at (114, -104).
				gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(50 + buttonIndex % 4 * 64, -40 - 64 * (buttonIndex / 4));
				// The button is added to the menu under its grid row, so each menu row holds up to
				// four buttons.
				this.menu.Add(gameObject.GetComponent<Button>(), buttonIndex / 4);
				buttonIndex++;
			}
		}
		// Only when both indices are given is the selection moved and the letter's text and sender
		// shown in plainInfo. Example: row 1, column 2 reads readLetters[6].
		if (forceYIndex != -1 && forceXIndex != -1)
		{
			this.menu.SetY(forceYIndex);
			this.menu.SetX(forceXIndex);
			this.plainInfo.gameObject.SetActive(true);
			this.plainInfoText.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[readLetters[forceYIndex * 4 + forceXIndex].key].text_key);
			this.plainInfoHeader.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[readLetters[forceYIndex * 4 + forceXIndex].key].from_name);
			// The scroll is reset to the top again after the new text is set.
			this.activeRect.normalizedPosition = new Vector2(0f, 1f);
		}
	}

	/// <summary>
	/// Returns every entry of defaultResources except the three named resources, in their original
	/// order.
	/// </summary>
	public static List<ResourceLoader.Resource> getTradeableItems()
	{
		List<ResourceLoader.Resource> tradeableItems = new List<ResourceLoader.Resource>();
		for (int i = 0; i < ResourceLoader.activeLoader.defaultResources.Length; i++)
		{
			string resourceName = ResourceLoader.activeLoader.defaultResources[i].resourceName;
			if (resourceName != "res_coal" && resourceName != "res_scrap" && resourceName != "res_paper")
			{
				tradeableItems.Add(ResourceLoader.activeLoader.defaultResources[i]);
			}
		}
		return tradeableItems;
	}

	/// <summary>
	/// Builds the resources page: one icon button per tradeable resource in a four-column grid,
	/// then a close button.
	/// </summary>
	private void RefreshNotes(int forceYIndex = -1, int forceXIndex = -1)
	{
		_ = Profile.getInstance().activeSession.playerNotes;
		List<ResourceLoader.Resource> tradeableItems = QuestList.getTradeableItems();
		int buttonIndex = 0;
		for (int i = 0; i < tradeableItems.Count + 1; i++)
		{
			bool isCloseButton = false;
			GameObject gameObject;
			if (i < tradeableItems.Count)
			{
				gameObject = ColdwildPoolManager.Create(this.noteButtonPrefab, Vector3.zero, Quaternion.identity);
				// GetComponentInChildren also checks the button object itself, so the icon goes on
				// the first Image found.
				gameObject.GetComponentInChildren<Image>().sprite = tradeableItems[i].icon;
				gameObject.GetComponent<MultirowMenuButton>().buttonHovered = new MultirowMenuButton.ButtonPressed(this.OnHoverLetter);
				gameObject.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.OnClickLetter);
				gameObject.GetComponent<MultirowMenuButton>().buttonSelected = new MultirowMenuButton.ButtonPressed(this.OnHoverLetter);
				gameObject.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
				// The label is cleared and the second Image found under the button is switched
				// off.
				gameObject.GetComponentsInChildren<Image>()[1].enabled = false;
				int noteSpriteIndex = (i + i / 2) % this.potentialNoteSprites.Length;
				// The root Image is sized to twice its sprite's pixel rect. Example: a 16x16
				// sprite gives a 32x32 button.
				gameObject.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(gameObject.GetComponent<Image>().sprite.rect.width * 2f, gameObject.GetComponent<Image>().sprite.rect.height * 2f);
			}
			else
			{
				isCloseButton = true;
				gameObject = ColdwildPoolManager.Create(this.closeItemButtonPrefab, Vector3.zero, Quaternion.identity);
				gameObject.GetComponent<MultirowMenuButton>().buttonHovered = null;
				gameObject.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.CloseMenu);
			}
			if (gameObject != null)
			{
				gameObject.transform.SetParent(this.questListContainer);
				gameObject.transform.localScale = Vector3.one;
				// Columns here are 70 px apart rather than 64, and the close button sits 4 px
				// lower than its slot.
				gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(50 + buttonIndex % 4 * 70, -40 - 64 * (buttonIndex / 4) - (isCloseButton ? 4 : 0));
				this.menu.Add(gameObject.GetComponent<Button>(), buttonIndex / 4);
				buttonIndex++;
			}
		}
		if (forceYIndex != -1 && forceXIndex != -1)
		{
			this.menu.SetY(forceYIndex);
			this.menu.SetX(forceXIndex);
			this.plainInfo.gameObject.SetActive(true);
			// Every resource has a button, so slot y*4+x indexes tradeableItems directly; the
			// description key is the resource name plus "_desc".
			this.plainInfoText.text = TranslationHandler.Translate(tradeableItems[forceYIndex * 4 + forceXIndex].resourceName + "_desc");
			this.plainInfoHeader.text = TranslationHandler.Translate(tradeableItems[forceYIndex * 4 + forceXIndex].resourceName);
		}
	}

	/// <summary>
	/// Builds the special-items grid straight from SPECIAL_ITEM_FLAGS: array row i is menu row i,
	/// and column j is the button's place in that row.
	/// </summary>
	private void RefreshSpecialItems(int forceYIndex = -1, int forceXIndex = -1)
	{
		for (int i = 0; i < QuestList.SPECIAL_ITEM_FLAGS.Length; i++)
		{
			for (int j = 0; j < QuestList.SPECIAL_ITEM_FLAGS[i].Length; j++)
			{
				GameObject gameObject = ColdwildPoolManager.Create(this.specialItemButtonPrefab, Vector3.zero, Quaternion.identity);
				gameObject.GetComponent<MultirowMenuButton>().buttonHovered = new MultirowMenuButton.ButtonPressed(this.OnHoverLetter);
				gameObject.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.OnClickLetter);
				gameObject.GetComponent<MultirowMenuButton>().buttonSelected = new MultirowMenuButton.ButtonPressed(this.OnHoverLetter);
				Sprite specialItemSprite = UILookup.instance.GetSpecialItemSprite(QuestList.SPECIAL_ITEM_FLAGS[i][j]);
				Image image = gameObject.GetComponentsInChildren<Image>()[1];
				// A missing sprite hides only the icon (the second Image under the button); the
				// button itself is still added and selectable.
				if (specialItemSprite == null)
				{
					image.enabled = false;
				}
				else
				{
					image.enabled = true;
					image.sprite = specialItemSprite;
					image.rectTransform.sizeDelta = new Vector2(image.sprite.rect.width * 2f, image.sprite.rect.height * 2f);
					// A copy of specialItemMaterial is assigned only while materialApplied is
					// false, which lasts until the first build finishes; later builds keep
					// whatever material the image already has.
					if (!this.materialApplied)
					{
						image.material = new Material(this.specialItemMaterial);
					}
					// Owned items use full colour with _OneColorStrength at 0; missing ones are
					// tinted lockedItemColor with it at 1.
					if (Profile.getInstance().activeSession.hasFlag(QuestList.SPECIAL_ITEM_FLAGS[i][j]))
					{
						image.color = Color.white;
						image.material.SetFloat("_OneColorStrength", 0f);
					}
					else
					{
						image.color = this.lockedItemColor;
						image.material.SetFloat("_OneColorStrength", 1f);
					}
				}
				gameObject.transform.SetParent(this.questListContainer);
				gameObject.transform.localScale = Vector3.one;
				// Spacing is 96 px across and 92 px down. Example: S5 (row 2, column 1) sits at
				// (146, -224).
				gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(50 + j * 96, -40 - 92 * i);
				this.menu.Add(gameObject.GetComponent<Button>(), i);
			}
		}
		GameObject closeButton = ColdwildPoolManager.Create(this.closeItemButtonPrefab, Vector3.zero, Quaternion.identity);
		closeButton.GetComponent<MultirowMenuButton>().buttonHovered = null;
		closeButton.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.CloseMenu);
		closeButton.transform.SetParent(this.questListContainer);
		closeButton.transform.localScale = Vector3.one;
		// The close button goes on the last array row at x 242, the third column slot (50 + 2*96).
		// With four rows its y is -40 - 92*3 = -316, and it is added to that same menu row.
		closeButton.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(242f, -40 - 92 * (QuestList.SPECIAL_ITEM_FLAGS.Length - 1));
		this.menu.Add(closeButton.GetComponent<Button>(), QuestList.SPECIAL_ITEM_FLAGS.Length - 1);
		// Set after every build, so the material copy happens only on the first one.
		this.materialApplied = true;
		if (forceYIndex != -1 && forceXIndex != -1)
		{
			this.menu.SetY(forceYIndex);
			this.menu.SetX(forceXIndex);
			this.plainInfo.gameObject.SetActive(true);
			// Owned items show their own name and "_desc" text; the rest show the unknown texts.
			if (Profile.getInstance().activeSession.hasFlag(QuestList.SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex]))
			{
				this.plainInfoHeader.text = TranslationHandler.Translate(QuestList.SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex]);
				this.plainInfoText.text = TranslationHandler.Translate(QuestList.SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] + "_desc");
				// "SA" shows the HANDS note sequence on the sound sheet. It stays hidden unless
				// flag "AD" is set, and that flag also appends extra text.
				if (QuestList.SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] == "SA")
				{
					bool hidden = true;
					if (Profile.getInstance().activeSession.hasFlag("AD"))
					{
						this.plainInfoText.text += " " + TranslationHandler.Translate("scroll_a_extra");
						hidden = false;
					}
					this.soundSheet.gameObject.SetActive(true);
					this.soundSheet.Init(this.colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS), hidden, UILookup.instance.sheetSpriteGiants, this.soundSheet.DEFAULT_NOTE_POSITIONS, 0f, 8, TranslationHandler.Translate("scroll_a_header"), new Vector2(185f, -380f), false);
				}
				else if (QuestList.SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] == "SB")
				{
					// "SB" initialises the sheet with skip true unless flag "BD" is set. With "BD"
					// and all of "G1", "G2" and "G3", a second extra line is appended and the
					// sheet uses the STATUE_LAST sequence and its sprite set instead of
					// STATUE_ONE.
					bool manualInput = true;
					bool skip = true;
					if (Profile.getInstance().activeSession.hasFlag("BD"))
					{
						skip = false;
						this.plainInfoText.text += " " + TranslationHandler.Translate("scroll_b_extra");
						Profile profile = Profile.getInstance();
						if (profile.activeSession.hasFlag("G1") && profile.activeSession.hasFlag("G2") && profile.activeSession.hasFlag("G3"))
						{
							manualInput = false;
							this.plainInfoText.text += " " + TranslationHandler.Translate("scroll_b_extra_2");
						}
					}
					this.soundSheet.gameObject.SetActive(true);
					if (manualInput)
					{
						this.soundSheet.Init(this.colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE), skip, UILookup.instance.sheetSpriteStatues3, new Vector2(140f, -214f), 12f, 6, string.Empty, new Vector2(185f, -380f), false);
					}
					else
					{
						this.soundSheet.Init(this.colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST), skip, UILookup.instance.sheetSpriteFourthStatue, new Vector2(140f, -214f), 12f, 6, string.Empty, new Vector2(185f, -380f), false);
					}
				}
				// "SC" shows the BOTANICAL sequence, hidden unless "CD" is set; the method ends
				// here.
				if (QuestList.SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] == "SC")
				{
					bool hidden = true;
					if (Profile.getInstance().activeSession.hasFlag("CD"))
					{
						hidden = false;
					}
					this.soundSheet.gameObject.SetActive(true);
					this.soundSheet.Init(this.colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL), hidden, UILookup.instance.sheetBotanical, new Vector2(110f, -160f), 0f, 8, TranslationHandler.Translate("scroll_c_header"), new Vector2(185f, -380f), false);
					return;
				}
			}
			else
			{
				this.plainInfoHeader.text = TranslationHandler.Translate("special_item_unknown");
				this.plainInfoText.text = TranslationHandler.Translate("special_item_unknown_desc");
			}
		}
	}

	/// <summary>
	/// Builds the goals list: one row per revealed win condition, then a cancel row. Hidden
	/// conditions get no row, so row numbers can differ from list indices.
	/// </summary>
	private void RefreshGoals(int forceYIndex = -1)
	{
		List<Wincondition> winconditionList = Profile.getInstance().activeSession.GetWinconditionList();
		Debug.Log("win condition amount? " + winconditionList.Count);
		// revealedIndices maps each row to its condition's index. Example: [A revealed, B hidden,
		// C revealed] gives rows A, C and cancel, with revealedIndices [0, 2].
		List<int> revealedIndices = new List<int>();
		int row = 0;
		for (int i = 0; i < winconditionList.Count + 1; i++)
		{
			// The second half of the test lets the final pass (i == Count) through to build the
			// cancel row.
			if ((i < winconditionList.Count && winconditionList[i].revealed) || i == winconditionList.Count)
			{
				if (i < winconditionList.Count)
				{
					revealedIndices.Add(i);
				}
				GameObject gameObject = ColdwildPoolManager.Create(this.questButtonPrefab, Vector3.zero, Quaternion.identity);
				gameObject.transform.SetParent(this.questListContainer);
				gameObject.transform.localScale = Vector3.one;
				gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -100 - 50 * row);
				if (i < winconditionList.Count)
				{
					if (winconditionList[i].triggered)
					{
						// Triggered conditions are struck through with TextMeshPro <s> tags.
						gameObject.GetComponentInChildren<TextMeshProUGUI>().text = "<s>" + winconditionList[i].GetName() + "</s>";
					}
					else
					{
						gameObject.GetComponentInChildren<TextMeshProUGUI>().text = winconditionList[i].GetName();
					}
				}
				else
				{
					gameObject.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("cancel_interaction");
				}
				// Every row, cancel included, presses into OnClickGoal, which closes the menu for
				// the cancel row; only condition rows react to hover and select.
				gameObject.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.OnClickGoal);
				if (i < winconditionList.Count)
				{
					gameObject.GetComponent<MultirowMenuButton>().buttonHovered = new MultirowMenuButton.ButtonPressed(this.OnHoverGoal);
					gameObject.GetComponent<MultirowMenuButton>().buttonSelected = new MultirowMenuButton.ButtonPressed(this.OnHoverGoal);
				}
				else
				{
					gameObject.GetComponent<MultirowMenuButton>().buttonHovered = null;
					gameObject.GetComponent<MultirowMenuButton>().buttonSelected = null;
				}
				this.menu.Add(gameObject.GetComponent<Button>(), row);
				row++;
			}
		}
		if (forceYIndex != -1)
		{
			this.menu.SetY(forceYIndex);
		}
		// Progress is shown for the selected row, forced or not, as long as it is a condition row;
		// on the cancel row the goal panel stays hidden.
		if (this.menu.GetYIndex() < revealedIndices.Count)
		{
			this.goalInfo.gameObject.SetActive(true);
			this.goalDesc.text = winconditionList[revealedIndices[this.menu.GetYIndex()]].getProgress(Profile.getInstance().activeSession);
		}
	}

	/// <summary>
	/// Each Switch method is a parameterless wrapper around SetMode.
	/// </summary>
	public void SwitchToQuests()
	{
		this.SetMode(QuestList.Mode.Quests);
	}

	public void SwitchToGoals()
	{
		this.SetMode(QuestList.Mode.GameGoals);
	}

	public void SwitchToNotes()
	{
		this.SetMode(QuestList.Mode.Notes);
	}

	public void SwitchToLetters()
	{
		this.SetMode(QuestList.Mode.Letters);
	}

	public void SwitchToItems()
	{
		this.SetMode(QuestList.Mode.SpecialItems);
	}

	/// <summary>
	/// Sets the page and rebuilds it with no forced selection.
	/// </summary>
	public void SetMode(QuestList.Mode mode)
	{
		this.currentMode = mode;
		this.Refresh(-1, -1);
	}

	/// <summary>
	/// Every quest gets a row, unlike goals, so row i is quest i and the row after the last quest
	/// is cancel.
	/// </summary>
	private void RefreshQuests(int forceYIndex = -1)
	{
		List<QuestGenerator.Quest> questList = Profile.getInstance().activeSession.questList;
		for (int i = 0; i < questList.Count + 1; i++)
		{
			GameObject gameObject = ColdwildPoolManager.Create(this.questButtonPrefab, Vector3.zero, Quaternion.identity);
			gameObject.transform.SetParent(this.questListContainer);
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -100 - 50 * i);
			if (i < questList.Count)
			{
				gameObject.GetComponentInChildren<TextMeshProUGUI>().text = questList[i].GetName();
			}
			else
			{
				gameObject.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("cancel_interaction");
			}
			gameObject.GetComponent<MultirowMenuButton>().buttonPressed = new MultirowMenuButton.ButtonPressed(this.OnClickQuest);
			if (i < questList.Count)
			{
				// Hover and select also use OnClickQuest, so moving onto a quest rebuilds the page
				// and shows its details.
				gameObject.GetComponent<MultirowMenuButton>().buttonHovered = new MultirowMenuButton.ButtonPressed(this.OnClickQuest);
				gameObject.GetComponent<MultirowMenuButton>().buttonSelected = new MultirowMenuButton.ButtonPressed(this.OnClickQuest);
			}
			else
			{
				gameObject.GetComponent<MultirowMenuButton>().buttonHovered = null;
				gameObject.GetComponent<MultirowMenuButton>().buttonSelected = null;
			}
			this.menu.Add(gameObject.GetComponent<Button>(), i);
		}
		if (forceYIndex != -1)
		{
			this.menu.SetY(forceYIndex);
		}
		// Fills the detail panel for the selected row with the name, description and both rewards;
		// on the cancel row the panel is hidden.
		if (this.menu.GetYIndex() < questList.Count)
		{
			this.questInfo.gameObject.SetActive(true);
			this.questInfo.Init(questList[this.menu.GetYIndex()].GetName(), questList[this.menu.GetYIndex()].GetDescription(), questList[this.menu.GetYIndex()].goldReward, questList[this.menu.GetYIndex()].ticketReward);
			return;
		}
		this.questInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// Handles press, hover and select on quest rows. The cancel row's y equals the quest count and
	/// closes the menu; any other row rebuilds the page with that row forced.
	/// </summary>
	public void OnClickQuest(int x, int y)
	{
		Debug.Log(string.Concat(new object[]
		{
			"Clicked?",
			y,
			"Quest count?",
			Profile.getInstance().activeSession.questList.Count
		}));
		if (y >= Profile.getInstance().activeSession.questList.Count)
		{
			this.Close();
			return;
		}
		this.Refresh(y, -1);
	}

	/// <summary>
	/// Rebuilds the goals page with row y forced; y values at or past the condition list's total
	/// length are ignored.
	/// </summary>
	public void OnHoverGoal(int x, int y)
	{
		if (y < Profile.getInstance().activeSession.GetWinconditionList().Count)
		{
			this.Refresh(y, -1);
		}
	}

	/// <summary>
	/// Shared by the letters, resources and special-items pages. Refresh takes (row, column), so y
	/// and x swap here, and Refresh sends the call to the builder for currentMode.
	/// </summary>
	public void OnHoverLetter(int x, int y)
	{
		this.Refresh(y, x);
	}

	/// <summary>
	/// Clicking does the same as hovering.
	/// </summary>
	public void OnClickLetter(int x, int y)
	{
		this.OnHoverLetter(x, y);
	}

	public void CloseMenu(int x, int y)
	{
		this.Close();
	}

	/// <summary>
	/// Maps the pressed row to a condition with the same revealed filter RefreshGoals uses, so row
	/// numbers match.
	/// </summary>
	public void OnClickGoal(int x, int y)
	{
		List<Wincondition> winconditionList = Profile.getInstance().activeSession.GetWinconditionList();
		List<int> revealedIndices = new List<int>();
		for (int i = 0; i < winconditionList.Count; i++)
		{
			if (winconditionList[i].revealed)
			{
				revealedIndices.Add(i);
			}
		}
		// The cancel row is the one just past the revealed conditions.
		if (y >= revealedIndices.Count)
		{
			this.Close();
			return;
		}
		// When the map's win condition is a MultipleConditions, the press selects that condition
		// by its full list index and broadcasts "objrefresh" on "objectives" instead of
		// rebuilding; otherwise it acts like a hover.
		if (Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition != null && Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition is MultipleConditions)
		{
			(Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition as MultipleConditions).currentlySelectedConditionIndex = revealedIndices[y];
			SingletonTemplate<ObserverEngine>.instance.SendGameMessage("objectives", new ObserverEngine.ObserverMessage("objrefresh"));
			return;
		}
		this.OnHoverGoal(x, y);
	}

	public void Close()
	{
		// Hides the sound sheet, makes the menu non-interactable and hides the indicator, then
		// hands the panel to CloseWithOverlay with the same offset Show used.
		this.soundSheet.gameObject.SetActive(false);
		Debug.Log("Trying to close");
		this.menu.interactable = false;
		this.menu.selectionIndicator.transform.localScale = Vector3.zero;
		MenuManager.CloseWithOverlay(base.gameObject, this.menu.gameObject, this.menu, new Vector2(0f, -1500f), delegate()
		{
		}, 0.33f, true, true);
	}

	/// <summary>
	/// Grid menu holding every page's buttons and selection; each builder adds buttons by row, and
	/// SetX, SetY and GetYIndex drive forced selection.
	/// </summary>
	public GamepadMultiRowMenu menu;

	/// <summary>
	/// Used for both quest rows and goal rows.
	/// </summary>
	public GameObject questButtonPrefab;

	public GameObject letterButtonPrefab;

	public GameObject specialItemButtonPrefab;

	public GameObject noteButtonPrefab;

	public GameObject closeItemButtonPrefab;

	public GameObject closeNotesButtonPrefab;

	public SoundSheet soundSheet;

	/// <summary>
	/// Passed to every soundSheet.Init call.
	/// </summary>
	public Color[] colorCodes;

	public Sprite[] potentialNoteSprites;

	public Color lockedItemColor;

	public Material specialItemMaterial;

	public QuestDataDisplay questInfo;

	public GameObject goalInfo;

	public GameObject plainInfo;

	public TextMeshProUGUI plainInfoHeader;

	public TextMeshProUGUI plainInfoText;

	public TextMeshProUGUI goalDesc;

	/// <summary>
	/// Parent for the pooled buttons of every page.
	/// </summary>
	public RectTransform questListContainer;

	public Button questListButton;

	public Button winconditionButton;

	public Button noteButton;

	public Button letterButton;

	public Button itemButton;

	public Sprite questListNormal;

	public Sprite questListPressed;

	public Sprite winconditionNormal;

	public Sprite winconditionPressed;

	public Sprite noteNormal;

	public Sprite notePressed;

	public Sprite letterNormal;

	public Sprite letterPressed;

	public Sprite itemNormal;

	public Sprite itemPressed;

	public TextMeshProUGUI pageName;

	/// <summary>
	/// The ScrollRect the scroll methods act on; Refresh assigns it for the Quests, Letters and
	/// Notes pages.
	/// </summary>
	public ScrollRect activeRect;

	public ScrollRect questRect;

	public ScrollRect plainTextRect;

	/// <summary>
	/// Flag keys laid out as the grid's rows, 3, 3, 3 and 2 per row. Each key is also the session
	/// flag checked, the sprite lookup key and the translation key, plus "_desc" for the
	/// description.
	/// </summary>
	private static readonly string[][] SPECIAL_ITEM_FLAGS = new string[][]
	{
		new string[]
		{
			"SA",
			"SB",
			"SC"
		},
		new string[]
		{
			"S1",
			"S2",
			"S3"
		},
		new string[]
		{
			"S4",
			"S5",
			"S6"
		},
		new string[]
		{
			"SD",
			"SE"
		}
	};

	/// <summary>
	/// Rewired player 0, assigned in Show.
	/// </summary>
	private Player inputHandler;

	/// <summary>
	/// The current page; before any change it is Quests, the enum's first value.
	/// </summary>
	private QuestList.Mode currentMode;

	/// <summary>
	/// Normalised scroll range per second for the triggers.
	/// </summary>
	private const float SCROLL_SPEED = 0.5f;

	/// <summary>
	/// Becomes true after the first special-items build and stops later material copies.
	/// </summary>
	private bool materialApplied;

	/// <summary>
	/// Page order used by MoveGameModeUp and MoveGameModeDown; Last is a sentinel for wrapping, not
	/// a page.
	/// </summary>
	public enum Mode : short
	{
		Quests,
		GameGoals,
		Letters,
		SpecialItems,
		Notes,
		Last
	}
}
