using UnityEngine;

// Settings hub: opens the game and graphic settings over Profile.settings and saves them when closed
public class SettingsMenu : MonoBehaviour
{
	public GamepadMultiRowMenu menu;
	public GameSettingsMenu gameSettingsMenu;
	public GraphicSettingsMenu graphicSettingsMenu;

	private Util.VoidCallback onClose;

	public void Init(Util.VoidCallback _onClose)
	{
		onClose = _onClose;
	}

	public void OpenGameSettings()
	{
		MusicHolder.instance.PlayButtonConfirm();
		gameSettingsMenu.Open();
	}

	public void OpenGraphicSettings()
	{
		MusicHolder.instance.PlayButtonConfirm();
		graphicSettingsMenu.Open();
	}

	public void Close()
	{
		if (onClose != null)
		{
			Util.VoidCallback callback = onClose;
			onClose = null;
			Profile.getInstance().Save(true);
			callback();
		}
	}
}
