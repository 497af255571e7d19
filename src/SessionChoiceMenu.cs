/*
 * Shows one info panel per save slot and refreshes them on every enable.
 */
using UnityEngine;

// Save slot choice: a started slot is continued, an empty one (or "new game" on any slot) goes to the mode setup
public class SessionChoiceMenu : MonoBehaviour
{
	public GamepadMultiRowMenu profileSelectionMenu;
	public ModeSetupMenu modeSetupMenu;
	public ProfileInfoDisplay[] sessionInfos;

	private void OnEnable()
	{
		Refresh();
	}

	public void Refresh()
	{
		// Profile sessions are indexed in step with sessionInfos, so there must be at least as
		// many sessions as panels.
		for (int i = 0; i < sessionInfos.Length; i++)
		{
			sessionInfos[i].Refresh(Profile.getInstance().sessions[i]);
		}
	}

	public void SelectSession(int index)
	{
		if (Profile.getInstance().sessions[index].gameStarted)
		{
			ContinueSession(index);
		}
		else
		{
			NewSession(index);
		}
	}

	public void ContinueSession(int index)
	{
		MusicHolder.instance.PlayButtonConfirm();
		Profile.getInstance().SetSession(index);
		// A docked player ship resumes on the map scene, otherwise on the navigation scene.
		string scene = Profile.getInstance().activeSession.getPlayerShip().docked ? "MapScene" : "NavigationScene";
		LoadingIndicator.Show(TranslationHandler.Translate("loading"), false);
		Fader.instance.SetColor(Color.black);
		MusicHandler.currentHandler.FadeOutMusic(0.5F);
		// The scene load starts only in the fade callback, after the screen has faded to black.
		Fader.instance.FadeNormalCallback(modeSetupMenu.mainCanvas.transform as RectTransform, 0f, 1F, 1F, true, () =>
		{
			UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(scene);
		});
	}

	public void NewSession(int index)
	{
		MusicHolder.instance.PlayButtonConfirm();
		// Set before the transition so the mode setup and a later StartGame use this slot.
		modeSetupMenu.activeGameIndex = index;
		MenuManager.CloseWithOverlay(transform.parent.gameObject, transform.GetChild(0).gameObject, profileSelectionMenu, new Vector2(0, -1500), () =>
		{
			MenuManager.OpenWithOverlay(modeSetupMenu.gameObject, modeSetupMenu.transform.GetChild(0).gameObject, modeSetupMenu.menu, new Vector2(0, -1500), () =>
			{
				modeSetupMenu.menu.selectionIndicator.gameObject.SetActive(true);
				modeSetupMenu.menu.RefreshIndicator();
			});
			// The mode menu's indicator is hidden as soon as its opening starts, and shown again
			// and repositioned in the opening callback.
			modeSetupMenu.menu.selectionIndicator.gameObject.SetActive(false);
		});
	}

	public void Back()
	{
		MusicHolder.instance.PlayButtonConfirm();
		MainMenuScene.instance.BackToMainMenu(transform.parent.gameObject, transform.GetChild(0).gameObject, profileSelectionMenu, true);
	}
}
