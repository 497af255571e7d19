/*
 * Each Swap button steps one option forward and redraws all texts through Refresh. StartGame turns
 * the chosen indices into SessionSettings, builds the map and hands off to ModeSetupMenu for
 * loading. The options start at the first entries: starter ship, 150 gold, x1 maintenance, stable
 * prices on and free FF off.
 */
using TMPro;
using UnityEngine;

// Sandbox settings: the map size and win condition come from ModeSetupMenu, the session settings are chosen here
public class SandboxSetupMenu : MonoBehaviour
{
	private static readonly ShipData.SHIP_TYPE[] STARTING_SHIPS = new ShipData.SHIP_TYPE[] { ShipData.SHIP_TYPE.STARTER, ShipData.SHIP_TYPE.SMOL, ShipData.SHIP_TYPE.MEDIUM, ShipData.SHIP_TYPE.LARGE, ShipData.SHIP_TYPE.YUGE };
	private static readonly int[] STARTING_GOLD = new int[] { 150, 500, 1500, 5000, 15000 };
	/// <summary>
	/// The last multiplier is 0, shown as "x0".
	/// </summary>
	private static readonly int[] MAINTENANCE_MULTIPLIERS = new int[] { 1, 2, 3, 0 };

	public GamepadMultiRowMenu menu;
	public ModeSetupMenu modeSetupMenu;
	public TextMeshProUGUI shipText;
	public TextMeshProUGUI goldText;
	public TextMeshProUGUI stablePricesText;
	public TextMeshProUGUI maintenanceText;
	public TextMeshProUGUI freeFFText;

	[HideInInspector]
	public int w, h;
	[HideInInspector]
	public GameMap.MapSettings mapSettings;

	private int shipIndex, goldIndex, maintenanceIndex;
	private bool stablePrices = true, freeFF;

	public void Refresh()
	{
		shipText.text = TranslationHandler.Translate(ShipData.ShipTypeToSizeString(STARTING_SHIPS[shipIndex]));
		goldText.text = STARTING_GOLD[goldIndex].ToString();
		stablePricesText.text = TranslationHandler.Translate(stablePrices ? "yes" : "no");
		maintenanceText.text = "x" + MAINTENANCE_MULTIPLIERS[maintenanceIndex];
		freeFFText.text = TranslationHandler.Translate(freeFF ? "yes" : "no");
	}

	public void SwapShip()
	{
		MusicHolder.instance.PlayButtonConfirm();
		// Indices wrap with the table length, so after the last choice the next press returns to
		// the first, e.g. gold goes from 15000 back to 150.
		shipIndex = (shipIndex + 1) % STARTING_SHIPS.Length;
		Refresh();
	}

	public void SwapGold()
	{
		MusicHolder.instance.PlayButtonConfirm();
		goldIndex = (goldIndex + 1) % STARTING_GOLD.Length;
		Refresh();
	}

	public void SwapStablePrices()
	{
		MusicHolder.instance.PlayButtonConfirm();
		stablePrices = !stablePrices;
		Refresh();
	}

	public void SwapMaintenance()
	{
		MusicHolder.instance.PlayButtonConfirm();
		maintenanceIndex = (maintenanceIndex + 1) % MAINTENANCE_MULTIPLIERS.Length;
		Refresh();
	}

	public void SwapFreeFF()
	{
		MusicHolder.instance.PlayButtonConfirm();
		freeFF = !freeFF;
		Refresh();
	}

	public void StartGame()
	{
		MusicHolder.instance.PlayButtonConfirm();
		// The session is prepared for the slot chosen in ModeSetupMenu; the lines after it all
		// work on activeSession.
		Profile.getInstance().PrepareNewSession(modeSetupMenu.activeGameIndex, true, new GameSession.SessionSettings(STARTING_SHIPS[shipIndex], STARTING_GOLD[goldIndex], stablePrices, MAINTENANCE_MULTIPLIERS[maintenanceIndex], freeFF));
		// Uses w, h and mapSettings as they are set on this component before StartGame is called.
		Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(w, h, mapSettings));
		Profile.getInstance().activeSession.gameStarted = true;
		if (modeSetupMenu.replayTutorial)
		{
			Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO);
		}
		else
		{
			// Without the tutorial the session skips ahead to TASK_SELL_DONE and gets the "SD"
			// flag.
			Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE);
			Profile.getInstance().activeSession.flagList.Add("SD");
		}
		modeSetupMenu.StartLoading();
	}

	public void Back()
	{
		MusicHolder.instance.PlayButtonConfirm();
		modeSetupMenu.CloseSandbox();
	}
}
