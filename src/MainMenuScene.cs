using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

public class MainMenuScene : MonoBehaviour {
    public GamepadMultiRowMenu earlyAccessMenu;
    public GamepadMultiRowMenu mainMenu;
    public GamepadMultiRowMenu sessionSelectionMenu;
    public SettingsMenu settingsMenu;
    public LanguageChoiceMenu languageMenu;
    public TextMeshProUGUI languageText;
    public SamePositionRandomFloat[] verticalAdjustableElements;
    public Canvas mainCanvas;
    private int prevIndex;

    public static MainMenuScene instance = null;
    public static bool firstLaunch = true;

    public float maxAdjustment = 20f;

    private static readonly Vector2 MAIN_MENU_POS = new Vector2(300f, -130f);

    private const float MAIN_MENU_X = 300f, MAIN_MENU_Y = -130f ;
    private const float SHIP_ADJUST_TIME = 0.85f;

    public void Adjust(int index, int maxIndex) {
        for(int i = 0; i < this.verticalAdjustableElements.Length; i++) {
            this.verticalAdjustableElements[i].AdjustBasePosBy(0, -index * 10 * (i + 1) / (float)this.verticalAdjustableElements.Length, 0.25f);
        }
        this.prevIndex = index;
    }

    #region Unity Methods
    private void Update() {
    }

    private void Awake() {
		LoadingIndicator.Hide();
		UnityEngine.Debug.Log( "Resolution: " + Screen.currentResolution.width + ":" + Screen.currentResolution.height );
        MainMenuScene.instance = this;
        this.mainMenu.selectionIndicator.gameObject.SetActive(false);
        this.languageText.text = string.Format(TranslationHandler.Translate("current_language"), TranslationHandler.getInstance().language);
    }

    private void Start() {
        MusicHandler.currentHandler.Connect(Profile.getInstance().settings);
        MusicHandler.currentHandler.PlayMusic(MusicHolder.instance.mainmenuSoundtrack, 1f, true, 0.5f);

        if(firstLaunch) {
            firstLaunch = false;
            this.OpenMenu();
            Application.targetFrameRate = Settings.FRAMERATE_CAPS[Profile.getInstance().settings.frameLimitIndex];
            if(Profile.getInstance().settings.hardwareCursor)
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        } else {
            this.OpenMenu();
            Application.targetFrameRate = Settings.FRAMERATE_CAPS[Profile.getInstance().settings.frameLimitIndex];
            if(Profile.getInstance().settings.hardwareCursor)
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }
    #endregion

    public void CloseEAMenu() {
        MenuManager.CloseWithOverlay(this.earlyAccessMenu.transform.parent.gameObject, this.earlyAccessMenu.gameObject, this.earlyAccessMenu, new Vector2(0, -1500), () => {
            this.OpenMenu();
        }, 0.33f, true, true);
    }

    #region Main Menu methods
    public void OpenMenu() {
        MenuManager.OpenWithOverlay(this.mainMenu.gameObject, this.mainMenu.transform.GetChild(0).gameObject, this.mainMenu, new Vector2(300f, -1500), () => {
#if UNITY_ANDROID
            this.mainMenu.selectionIndicator.transform.localScale = Vector3.zero;
#else
            this.mainMenu.selectionIndicator.transform.localScale = Vector3.one;
            this.mainMenu.RefreshIndicator();
            this.mainMenu.RepositionIndicator();
#endif
            if(Profile.getInstance().restoreBackup) {
                ModalMenu.currentMenu.Show(TranslationHandler.Translate("crash_happened_backup_found"),
                    TranslationHandler.Translate("restore_backup_yes"), TranslationHandler.Translate("restore_backup_no"),
                    this.RestoreBackup, this.RestoreBackup, false);
            }
        }, MAIN_MENU_POS);
        this.mainMenu.selectionIndicator.transform.localScale = Vector3.zero;
        this.mainMenu.GetButtonObject(0, 0).GetComponent<MultirowMenuButton>().buttonHovered = this.ButtonSelected;
        this.mainMenu.GetButtonObject(0, 1).GetComponent<MultirowMenuButton>().buttonHovered = this.ButtonSelected;
        this.mainMenu.GetButtonObject(0, 2).GetComponent<MultirowMenuButton>().buttonHovered = this.ButtonSelected;
    }
    #endregion

    public void RestoreBackup() {
        Profile.getInstance().RestoreEmergencyBackup();
        if(Profile.getInstance().Load())
            UnityEngine.Debug.Log("Emergency backup restored");
        else
            UnityEngine.Debug.Log("Backup file corrupt, could not restore it");
    }

    #region Button callbacks
    public void ButtonSelected(int x, int y) {
        this.Adjust(y, 2);
    }

    public void ExitGame() {
        Profile.getInstance().Save(true);
        MusicHolder.instance.PlayButtonConfirm();
        Profile.Quit();
    }

    public void SelectSession() {
		MusicHolder.instance.PlayButtonConfirm();
		this.verticalAdjustableElements[0].AdjustBasePosBy(240f, 0, SHIP_ADJUST_TIME);
		DOTween.Sequence().AppendInterval(SHIP_ADJUST_TIME/2f).OnComplete(() => {
			this.verticalAdjustableElements[0].transform.SetAsLastSibling();
		});

        MenuManager.CloseWithOverlay(this.mainMenu.gameObject, this.mainMenu.transform.GetChild(0).gameObject, this.mainMenu, new Vector2(300f, -1500), () => {
            if(Profile.getInstance().startedFirstGame) {
                MenuManager.OpenWithOverlay(this.sessionSelectionMenu.transform.parent.gameObject, this.sessionSelectionMenu.transform.GetChild(0).gameObject, this.sessionSelectionMenu, new Vector2(0, -1500), () => {
                    this.sessionSelectionMenu.selectionIndicator.gameObject.SetActive(true);
                    this.sessionSelectionMenu.RefreshIndicator();
                });
                this.sessionSelectionMenu.selectionIndicator.gameObject.SetActive(false);
            } else {
                Profile.getInstance().startedFirstGame = true;
                MusicHolder.instance.PlayButtonConfirm();
                GameMap.MapSettings settings = new GameMap.MapSettings();
                settings.wincondition = new MultipleConditions(4);
                Profile.getInstance().PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false));
                Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(10, 10, settings));
                Profile.getInstance().activeSession.gameStarted = true;
                LoadingIndicator.Show(TranslationHandler.Translate("loading"));
                SingletonTemplate<Fader>.instance.SetColor(Color.black);
                MusicHandler.currentHandler.FadeOutMusic(0.5f);
                SingletonTemplate<Fader>.instance.FadeNormalCallback(this.mainCanvas.transform as RectTransform, 0f, 1f, 1f, true, () => {
                    SceneManager.LoadSceneAsync("MapScene");
                });
            }
        }, 0.33f, true, true);
    }

    public void OpenSettings() {
        MusicHolder.instance.PlayButtonConfirm();
		MenuManager.CloseWithOverlay(this.mainMenu.gameObject, this.mainMenu.transform.GetChild(0).gameObject, this.mainMenu, new Vector2(300f, -1500), () => {
			MenuManager.OpenWithOverlay(this.settingsMenu.gameObject, this.settingsMenu.menu.gameObject, this.settingsMenu.menu, new Vector2(0, -1500), () => {
				this.settingsMenu.menu.selectionIndicator.gameObject.SetActive(true);
				this.settingsMenu.Init(this.CloseSettings);
				this.settingsMenu.menu.RefreshIndicator();
			});
			this.settingsMenu.menu.selectionIndicator.gameObject.SetActive(false);
		}, 0.33f, true, true);
    }

    public void CloseSettings() {
        MusicHolder.instance.PlayButtonConfirm();
        this.BackToMainMenu(this.settingsMenu.gameObject, this.settingsMenu.menu.gameObject, this.settingsMenu.menu, false);
    }

    public void BackToMainMenu(GameObject closedMenuOverlay, GameObject menuContainer, GamepadMultiRowMenu closedMenu, bool revertShip) {
        if(revertShip) {
            this.verticalAdjustableElements[0].AdjustBasePosBy(0, 0, SHIP_ADJUST_TIME);
            DOTween.Sequence().AppendInterval(SHIP_ADJUST_TIME/2f).OnComplete(() => {
                this.verticalAdjustableElements[1].transform.SetAsLastSibling();
                this.verticalAdjustableElements[2].transform.SetAsLastSibling();
            });
        }

        MenuManager.CloseWithOverlay(closedMenuOverlay, menuContainer, closedMenu, new Vector2(0, -1500), () => {
            MenuManager.OpenWithOverlay(this.mainMenu.gameObject, this.mainMenu.transform.GetChild(0).gameObject, this.mainMenu, new Vector2(300f, -1500), () => {
                this.mainMenu.selectionIndicator.gameObject.SetActive(true);
                this.mainMenu.RefreshIndicator();
            }, MAIN_MENU_POS);
            this.mainMenu.selectionIndicator.gameObject.SetActive(false);
        }, 0.33f, true, true);
    }

    public void OpenDiscord() {
        Application.OpenURL("https://community.example/discord");
    }

    public void OpenYoutube() {
        Application.OpenURL("https://community.example/youtube");
    }

    public void OpenTwitter() {
        Application.OpenURL("https://community.example/twitter");
    }

    public void ChooseLanguage() {
        this.languageMenu.Show(() => {
            TranslationHandler.getInstance().SetLanguage(Profile.preliminaryLanguage);
        });
    }
    #endregion
}
