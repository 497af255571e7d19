/// <summary>
/// Binds a settings panel to the profile's settings object. OnEnable caches the profile. Open shows
/// the panel through MenuManager's overlay and fills every toggle, slider and label from the stored
/// values. Each Change handler writes one control's state back to the settings and refreshes that
/// control's label. The menu cannot be used while the overlay opens or after Close is called.
/// </summary>
public class GameSettingsMenu : UnityEngine.MonoBehaviour
{
    private Profile profile;
    public GamepadMultiRowMenu menu;
    public TMPro.TextMeshProUGUI upgradeDisplayText;
    public UnityEngine.UI.Toggle upgradeDisplayToggle;
    public TMPro.TextMeshProUGUI dockingText;
    public UnityEngine.UI.Toggle dockingAnimToggle;
    public TMPro.TextMeshProUGUI mouseWheelText;
    public UnityEngine.UI.Slider mousewheelSensitivitySlider;
    public TMPro.TextMeshProUGUI islandSensitivityText;
    public UnityEngine.UI.Slider islandViewSensitivitySlider;
    public TMPro.TextMeshProUGUI weeklySummaryText;
    public UnityEngine.UI.Toggle showWeeklySummaryToggle;
    public TMPro.TextMeshProUGUI fixedIslandScrollText;
    public UnityEngine.UI.Toggle fixedIslandScrollToggle;

    /// <summary>
    /// Formats a translated template with the translated on or off word as its argument.
    /// </summary>
    public static void SetOnOffText(
        TMPro.TextMeshProUGUI targetText,
        string template,
        bool isOn)
    {
        targetText.text = string.Format(TranslationHandler.Translate(template), !isOn ? TranslationHandler.Translate("settings_off") : TranslationHandler.Translate("settings_on"));
    }

    /// <summary>
    /// Only 1 maps to true; 0, 2 and every other value map to false.
    /// </summary>
    public static void SetOnOffOption(int val, ref bool target) => target = val == 1;

    public static void SetBoolSlider(UnityEngine.UI.Slider slider, bool isOn)
    {
        if (isOn)
            slider.value = 1f;
        else
            slider.value = 0f;
    }

    public static void SetCheckbox(UnityEngine.UI.Toggle checkBox, bool isOn) => checkBox.isOn = isOn;

    /// <summary>
    /// Input stays blocked until the overlay's callback enables the menu again. The controls are
    /// refreshed at once, while the panel is still opening.
    /// </summary>
    public void Open()
    {
        this.menu.interactable = false;
        MenuManager.OpenWithOverlay(this.gameObject, this.menu.gameObject, this.menu, new UnityEngine.Vector2(0.0f, -2048f), () => this.menu.interactable = true);
        this.RefreshGameSettings();
    }

    public void Close()
    {
        this.menu.interactable = false;
        // Uses the same offset as Open. The empty callback leaves the menu blocked, and the
        // callback of the next Open enables it again.
        MenuManager.CloseWithOverlay(this.gameObject, this.menu.gameObject, this.menu, new UnityEngine.Vector2(0.0f, -2048f), () => { }, 0.33f, true, true);
    }

    private void RefreshSensitivityText() => this.mouseWheelText.text = string.Format(TranslationHandler.Translate("mousewheel_sensitivity"), this.profile.settings.mouseScrollwheelSensitivity);

    private void RefreshIslandScrollText() => this.islandSensitivityText.text = string.Format(TranslationHandler.Translate("island_scroll_sensitivity"), this.profile.settings.islandScrollSensitivity);

    /// <summary>
    /// Reads the profile cached by OnEnable. Each toggle and its on/off label are set from the same
    /// setting, followed by the sliders and their number labels.
    /// </summary>
    private void RefreshGameSettings()
    {
        Settings settings = this.profile.settings;
        GameSettingsMenu.SetCheckbox(this.upgradeDisplayToggle, settings.showUpgradeCosts);
        GameSettingsMenu.SetOnOffText(this.upgradeDisplayText, "upgrade_costs_island_view", settings.showUpgradeCosts);
        GameSettingsMenu.SetCheckbox(this.dockingAnimToggle, settings.dockingAnimations);
        GameSettingsMenu.SetOnOffText(this.dockingText, "docking_animation", settings.dockingAnimations);
        GameSettingsMenu.SetCheckbox(this.showWeeklySummaryToggle, settings.showWeeklySummary);
        GameSettingsMenu.SetOnOffText(this.weeklySummaryText, "weekly_summary_display", settings.showWeeklySummary);
        GameSettingsMenu.SetCheckbox(this.fixedIslandScrollToggle, settings.fixedIslandScrollSpeed);
        GameSettingsMenu.SetOnOffText(this.fixedIslandScrollText, "fixed_island_scroll", settings.fixedIslandScrollSpeed);
        this.mousewheelSensitivitySlider.value = settings.mouseScrollwheelSensitivity;
        this.RefreshSensitivityText();
        this.islandViewSensitivitySlider.value = settings.islandScrollSensitivity;
        this.RefreshIslandScrollText();
    }

    public void ChangeWeeklyStatus()
    {
        this.profile.settings.showWeeklySummary = this.showWeeklySummaryToggle.isOn;
        GameSettingsMenu.SetOnOffText(this.weeklySummaryText, "weekly_summary_display", this.profile.settings.showWeeklySummary);
    }

    public void ChangeFixedScrollToggle()
    {
        this.profile.settings.fixedIslandScrollSpeed = this.fixedIslandScrollToggle.isOn;
        GameSettingsMenu.SetOnOffText(this.fixedIslandScrollText, "fixed_island_scroll", this.profile.settings.fixedIslandScrollSpeed);
    }

    public void ChangeDockingAnim()
    {
        this.profile.settings.dockingAnimations = this.dockingAnimToggle.isOn;
        GameSettingsMenu.SetOnOffText(this.dockingText, "docking_animation", this.profile.settings.dockingAnimations);
    }

    public void ChangeUpgradeInfoDisplay()
    {
        this.profile.settings.showUpgradeCosts = this.upgradeDisplayToggle.isOn;
        GameSettingsMenu.SetOnOffText(this.upgradeDisplayText, "upgrade_costs_island_view", this.profile.settings.showUpgradeCosts);
    }

    public void ChangeMouseWheelSensitivity()
    {
        // The slider value is cut to an int, so 3.7 is stored as 3, and the label shows that
        // stored value.
        this.profile.settings.mouseScrollwheelSensitivity = (int) this.mousewheelSensitivitySlider.value;
        this.RefreshSensitivityText();
    }

    public void ChangeIslandScrollSensitivity()
    {
        this.profile.settings.islandScrollSensitivity = (int) this.islandViewSensitivitySlider.value;
        this.RefreshIslandScrollText();
    }

    /// <summary>
    /// Caches the profile again each time the object is enabled; RefreshGameSettings and the Change
    /// handlers read the cached value.
    /// </summary>
    private void OnEnable() => this.profile = Profile.getInstance();
}
