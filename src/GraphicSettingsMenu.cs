/*
 * Edits the graphics options stored in the profile settings: framerate cap, display, resolution,
 * fullscreen and hardware cursor. Sliders hold indexes, and their Change handlers store the index
 * and refresh the label. The monitor switch happens in ApplyMonitor and the resolution change in
 * ApplyResolution; changing either slider enables the apply button, and refreshing disables it.
 * RecalcResolutions builds a list of distinct sizes in Awake and after ApplyMonitor.
 * RefreshGraphicSettings, run on Open and after applying, syncs the sliders to the stored values.
 * The profile reference is taken in OnEnable.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GraphicSettingsMenu : MonoBehaviour {
	/// <summary>
	/// Labels indexed by frameLimitIndex, like Settings.FRAMERATE_CAPS. Each one goes through the
	/// translator, and the last is a key rather than a number.
	/// </summary>
	private static readonly string[] FRAMERATE_CAP_NAMES = new string[] {
		"30",
		"60",
		"90",
		"120",
		"144",
		"cap_none"
	};
	public Slider resolutionSlider;
	public Button resolutionButton;
	/// <summary>
	/// Holds Screen.resolutions with consecutive same-size entries merged into one, so the slider
	/// steps only through sizes.
	/// </summary>
	private Resolution[] resolutions;
	private Resolution[] availableResolutions;
	public TextMeshProUGUI selectedResolutionText;
	[HideInInspector]
	public int selectedResolutionIndex;
	public Slider displaySlider;
	public TextMeshProUGUI selectedDisplayText;
	[HideInInspector]
	public int selectedDisplayIndex;
	public Slider framerateCapSlider;
	public TextMeshProUGUI selectedFramerateCapText;
	public TextMeshProUGUI customCursorText;
	public Slider disableCustomCursorSlider;
	private Profile profile;
	public GamepadMultiRowMenu menu;

	public void Open() {
		this.menu.interactable = false;
		// Interaction stays off until the overlay finishes opening, then the callback turns it
		// back on.
		MenuManager.OpenWithOverlay(this.gameObject, this.menu.gameObject, this.menu, new Vector2(0, -2048), delegate {
			this.menu.interactable = true;
		});
		RefreshGraphicSettings();
	}

	public void Close() {
		this.menu.interactable = false;
		MenuManager.CloseWithOverlay(this.gameObject, this.menu.gameObject, this.menu, new Vector2(0, -2048), delegate {
		});
	}

	public void ChangeFramerateCap() {
		this.profile.settings.frameLimitIndex = (int)this.framerateCapSlider.value;
		// The slider value indexes FRAMERATE_CAPS directly. RefreshGraphicSettings sets the slider
		// maximum to that array's last index.
		Application.targetFrameRate = Settings.FRAMERATE_CAPS[this.profile.settings.frameLimitIndex];
		RefreshFramecap();
		MusicHolder.instance.PlayButtonConfirm();
	}

	public void ChangeDisplay() {
		this.resolutionButton.interactable = true;
		this.selectedDisplayIndex = (int)this.displaySlider.value;
		// The index is saved at once, but the monitor only switches in ApplyMonitor.
		this.profile.settings.displayIndex = this.selectedDisplayIndex;
		RefreshDisplayList();
		MusicHolder.instance.PlayButtonConfirm();
	}

	public void ChangeResolution() {
		this.resolutionButton.interactable = true;
		this.selectedResolutionIndex = (int)this.resolutionSlider.value;
		RefreshResolutionOptions();
		MusicHolder.instance.PlayButtonConfirm();
	}

	public void RefreshFramecap() {
		this.selectedFramerateCapText.text = string.Format(TranslationHandler.Translate("framerate_cap"), TranslationHandler.Translate(FRAMERATE_CAP_NAMES[this.profile.settings.frameLimitIndex]));
	}

	public void RefreshResolutionOptions() {
		this.selectedResolutionText.text = this.resolutions[this.selectedResolutionIndex].width + "x" + this.resolutions[this.selectedResolutionIndex].height;
	}

	public void ApplyMonitor() {
		// A stored index beyond the connected displays activates nothing. The resolution list is
		// rebuilt either way.
		if(this.profile.settings.displayIndex < Display.displays.Length) {
			Display.displays[this.profile.settings.displayIndex].Activate();
		}
		this.RecalcResolutions();
	}

	public void ApplyResolution() {
		this.resolutionButton.interactable = false;
		// The chosen size is saved before SetResolution, and RefreshGraphicSettings then finds it
		// again to place the slider.
		this.profile.settings.screenW = this.resolutions[this.selectedResolutionIndex].width;
		this.profile.settings.screenH = this.resolutions[this.selectedResolutionIndex].height;
		Screen.SetResolution(this.profile.settings.screenW, this.profile.settings.screenH, this.profile.settings.fullScreenMode);

		MusicHolder.instance.PlayButtonConfirm();
		RefreshGraphicSettings();
	}

	public void ToggleFullscreen() {
		MusicHolder.instance.PlayButtonConfirm();
		this.profile.settings.fullScreenMode = !this.profile.settings.fullScreenMode;
		Screen.fullScreen = this.profile.settings.fullScreenMode;
		// The cursor is confined in fullscreen and released in windowed mode, following the flag
		// that was just toggled.
		if(this.profile.settings.fullScreenMode) {
			Cursor.lockState = CursorLockMode.Confined;
		} else {
			Cursor.lockState = CursorLockMode.None;
		}
	}

	private void Awake() {
		this.RecalcResolutions();
	}

	private void Start() {
	}

	private void Update() {
	}

	public void ChangeCustomCursor() {
		GameSettingsMenu.SetOnOffOption((int)disableCustomCursorSlider.value, ref profile.settings.hardwareCursor);
		GameSettingsMenu.SetOnOffText(this.customCursorText, "hardware_cursor", profile.settings.hardwareCursor);
		// A null texture restores the system cursor. Otherwise the custom texture is drawn in
		// software mode.
		if(profile.settings.hardwareCursor == true) {
			UnityEngine.Cursor.SetCursor(null, Vector2.zero, UnityEngine.CursorMode.Auto);
		} else {
			UnityEngine.Cursor.SetCursor(UILookup.instance.customMouseCursor, Vector2.zero, UnityEngine.CursorMode.ForceSoftware);
		}
	}

	public void RefreshDisplayList() {
		this.selectedDisplayText.text = this.selectedDisplayIndex.ToString();
	}

	public void RefreshGraphicSettings() {
		// Falls back to index 0 when the stored size is not in the list.
		this.selectedResolutionIndex = 0;
		for(int i = 0; i < this.resolutions.Length; i++) {
			if(this.resolutions[i].width == this.profile.settings.screenW && this.resolutions[i].height == this.profile.settings.screenH) {
				this.selectedResolutionIndex = i;
				break;
			}
		}
		this.resolutionSlider.maxValue = this.resolutions.Length - 1;
		this.resolutionSlider.value = this.selectedResolutionIndex;
		this.displaySlider.maxValue = Display.displays.Length - 1;
		this.displaySlider.value = this.selectedDisplayIndex;
		this.framerateCapSlider.maxValue = Settings.FRAMERATE_CAPS.Length - 1;
		this.framerateCapSlider.value = this.profile.settings.frameLimitIndex;
		this.resolutionButton.interactable = false;
		// A display index that no longer exists is clamped to the last display. For example, index
		// 2 with two displays becomes 1.
		if(this.profile.settings.displayIndex >= Display.displays.Length) {
			profile.settings.displayIndex = Display.displays.Length - 1;
		}
		this.selectedDisplayIndex = this.profile.settings.displayIndex;
		GameSettingsMenu.SetBoolSlider(this.disableCustomCursorSlider, Profile.getInstance().settings.hardwareCursor);
		GameSettingsMenu.SetOnOffText(this.customCursorText, "hardware_cursor", Profile.getInstance().settings.hardwareCursor);
		this.RefreshDisplayList();
		this.RefreshResolutionOptions();
		RefreshFramecap();
	}

	private void OnEnable() {
		profile = Profile.getInstance();
	}

	private void RecalcResolutions() {
		this.availableResolutions = Screen.resolutions;
		// The first pass counts distinct sizes to size the array. For sizes A, A, B, C, C the
		// count starts at 1 and rises at each change, giving 3.
		int resCounter = 1;
		for(int i = 1; i < this.availableResolutions.Length; i++) {
			if(this.availableResolutions[i].width != this.availableResolutions[i - 1].width || this.availableResolutions[i].height != this.availableResolutions[i - 1].height) {
				resCounter++;
			}
		}
		this.resolutions = new Resolution[resCounter];
		// The second pass copies the first entry of each run of equal sizes, in list order,
		// filling exactly the counted slots.
		this.resolutions[0] = this.availableResolutions[0];
		int posCounter = 1;
		for(int i = 1; i < this.availableResolutions.Length; i++) {
			if(this.availableResolutions[i].width != this.availableResolutions[i - 1].width || this.availableResolutions[i].height != this.availableResolutions[i - 1].height) {
				this.resolutions[posCounter] = this.availableResolutions[i];
				posCounter++;
			}
		}
	}
}
