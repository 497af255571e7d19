/*
 * Builds the giants' menu, which offers scroll decoding and perk learning. Once flag "10" is set,
 * getBuildingOptions picks the first scroll whose start flag is set but whose done flag is not. It
 * stores that scroll's note sequence type and gem cost in instance fields. DecodeNextScroll and
 * ExplainDecodeCosts read those fields, so they depend on the option list having been built first.
 * Decoding charges the gems, sets the done flag, and shows the note sheet with that scroll's
 * layout once the menu closes.
 */
using TMPro;
using UnityEngine;

public class GiantProcessor : BuildingProcessor, BuildingProcessor.BuildingInteractor {
	public static GameObject giantDescPrefab = null;
	/// <summary>
	/// Scroll costs rise steeply: 5 gems for the first scroll, 20 for the second and 80 for the
	/// third.
	/// </summary>
	public static readonly ResourceCostHint.ResourceCostRecord[] DECODE_COSTS_A = new ResourceCostHint.ResourceCostRecord[] {
		new ResourceCostHint.ResourceCostRecord(5, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")
	};
	public static readonly ResourceCostHint.ResourceCostRecord[] DECODE_COSTS_B = new ResourceCostHint.ResourceCostRecord[] {
		new ResourceCostHint.ResourceCostRecord(20, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")
	};
	public static readonly ResourceCostHint.ResourceCostRecord[] DECODE_COSTS_C = new ResourceCostHint.ResourceCostRecord[] {
		new ResourceCostHint.ResourceCostRecord(80, ResourceCostHint.ResourceCostRecord.resType.item, "res_gem")
	};
	/// <summary>
	/// Written together with CHOSEN_COSTS in getBuildingOptions, so the two always describe the
	/// same scroll.
	/// </summary>
	private LocalMapScene.NOTE_SEQUENCE_TYPE nt;
	private ResourceCostHint.ResourceCostRecord[] CHOSEN_COSTS;

	public GiantProcessor(IslandTileStruct relatedStruct) : base(relatedStruct) {
		if(GiantProcessor.giantDescPrefab == null) {
			GiantProcessor.giantDescPrefab = (GameObject)Resources.Load("buildinginfo/giants", typeof(GameObject));
		}
	}

	public BuildingOptionList getBuildingOptions() {
		BuildingOptionList list = new BuildingOptionList(TranslationHandler.Translate("coldwild_giants"), this.tile);
		Profile profile = Profile.getInstance();
		if(profile.activeSession.hasFlag("10")) {
			// The outer test repeats the three branch conditions, so the decode option appears
			// only when one branch will set nt and CHOSEN_COSTS. The branches are checked A, then
			// B, then C. With "SA" and "SB" set and nothing decoded, A is offered; once "AD" is
			// added, the next build offers B.
			if((profile.activeSession.hasFlag("SA") && !profile.activeSession.hasFlag("AD")) || (profile.activeSession.hasFlag("SB") && !profile.activeSession.hasFlag("BD")) || (profile.activeSession.hasFlag("SC") && !profile.activeSession.hasFlag("CD"))) {
				if(profile.activeSession.hasFlag("SA") && !profile.activeSession.hasFlag("AD")) {
					this.nt = LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS;
					this.CHOSEN_COSTS = GiantProcessor.DECODE_COSTS_A;
				} else if(profile.activeSession.hasFlag("SB") && !profile.activeSession.hasFlag("BD")) {
					this.nt = LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE;
					this.CHOSEN_COSTS = GiantProcessor.DECODE_COSTS_B;
				} else if(profile.activeSession.hasFlag("SC") && !profile.activeSession.hasFlag("CD")) {
					this.nt = LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL;
					this.CHOSEN_COSTS = GiantProcessor.DECODE_COSTS_C;
				}
				list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("decode_scroll"), this.DecodeNextScroll, this.ExplainDecodeCosts, false));
			}
		}
		// The learning option does not depend on the scroll state. Without spare points, a
		// disabled cancel entry is shown instead.
		if(profile.activeSession.captain.HasSparePoints()) {
			list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.QUEST, TranslationHandler.Translate("start_learning"), this.StartLearning, null, false));
		} else {
			list.options.Add(new BuildingOption(BuildingOption.ICON_TYPE.CANCEL, TranslationHandler.Translate("come_back_when_you_have_level"), null, null, true));
		}
		return list;
	}

	public void StartLearning() {
		BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
			ResourceGatheringSceneControls.instance.characterPerkWindow.Show(true);
		});
	}

	public GameObject getDescriptor() {
		GameObject go = ColdwildPoolManager.Create(GiantProcessor.giantDescPrefab, Vector3.zero, Quaternion.identity);
		go.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("coldwild_giants");
		return go;
	}

	public void DecodeNextScroll() {
		// Affordability is checked against the same pair of stores that Purchase takes from:
		// session resources and the ship's main container.
		if(ResourceCostHint.CanAfford(this.CHOSEN_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer)) {
			ResourceCostHint.Purchase(this.CHOSEN_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
			Profile profile = Profile.getInstance();
			Sprite chosenSprite = null;
			// These defaults are used by the hands scroll: default note positions, no line gap and
			// eight notes per line. The other two scrolls override some of them.
			Vector2 startPivot = LocalMapScene.instance.sheet.DEFAULT_NOTE_POSITIONS;
			float yGap = 0;
			int notesPerLine = 8;
			string header = string.Empty;
			switch(this.nt) {
				case LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS:
					// Each done flag is added right after payment, so the next option build moves
					// on to the following scroll.
					profile.activeSession.flagList.Add("AD");
					chosenSprite = UILookup.instance.sheetSpriteGiants;
					header = TranslationHandler.Translate("scroll_a_header");
					break;
				case LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE:
					profile.activeSession.flagList.Add("BD");
					chosenSprite = UILookup.instance.sheetSpriteStatues3;
					startPivot = new Vector2(140, -214);
					yGap = 12;
					notesPerLine = 6;
					break;
				case LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL:
					profile.activeSession.flagList.Add("CD");
					startPivot = new Vector2(110, -160);
					chosenSprite = UILookup.instance.sheetBotanical;
					header = TranslationHandler.Translate("scroll_c_header");
					break;
			}

			// The chosen layout values are captured and used once the menu closes. The sheet is
			// activated, filled, registered as a menu and then revealed, in that order.
			BuildingInteractionMenu.activeMenu.CloseMenu(delegate {
				LocalMapScene.instance.sheet.gameObject.SetActive(true);
				LocalMapScene.instance.sheet.Init(LocalMapScene.instance.spellPlayMenu.colorCodes, LocalMapScene.GetNoteSequence(this.nt), true, chosenSprite, startPivot, yGap, notesPerLine, header);
				MenuManager.AttemptOpen(LocalMapScene.instance.sheet.fakeMenu, false);
				LocalMapScene.instance.sheet.Reveal();
			});
		} else {
			// On this path no gems are taken and no flag changes, so the same scroll stays on
			// offer.
			ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("not_enough_gems_to_decode"), false, false);
		}
	}

	public void ExplainDecodeCosts() {
		RectTransform container = BuildingInteractionMenu.activeMenu.menuContainer.transform as RectTransform;
		// The hint is anchored to the menu container and lists CHOSEN_COSTS against current
		// resources, so the player sees what a decode would take.
		ResourceCostHint hint = EffectDirector.activeDirector.ShowHint(EffectDirector.activeDirector.resourceCostHintPrefab, container, (Vector2)BuildingInteractionMenu.activeMenu.menuContainer.transform.position, TranslationHandler.Translate(this.tile.buildingType), string.Empty, true, new Vector2(0, 0.5f), container, new Vector2(0.5f, 0), false).GetComponent<ResourceCostHint>();
		hint.Init(TranslationHandler.Translate(this.tile.buildingType), TranslationHandler.Translate("decode_scroll"), CHOSEN_COSTS, Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer);
	}
}
