/*
 * Tracks whether each player is using mouse and keyboard or a gamepad, and broadcasts a message
 * through ObserverEngine when that changes. Awake sizes the per-player arrays to MAX_PLAYER_AMOUNT
 * and binds each slot to a Rewired player before the base singleton setup runs. Update then polls
 * slot 0 every frame. PollForControllerChange checks mouse and keyboard first, then the player's
 * own joysticks, then tries to claim a joystick through AssignFreeController. Any detected switch
 * goes to AssignNewControlType, which sends a CONTROLLER_CHANGE message on CONTROLLER_CHANNEL only
 * when the type actually differs.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;

public class ControllerEngine : SingletonTemplate<ControllerEngine>
{
    public enum CONTROL_TYPE { UNDETERMINED, MOUSE_AND_KEYBOARD, GAMEPAD };

    public enum GAMEPAD_TYPE { XBOX, PS4, SWITCH, OTHER };
    public const int MAX_PLAYER_AMOUNT = 1;

    public const string CONTROLLER_CHANNEL = "CONTROLLERS";

    public const string CONTROLLER_CHANGE = "CHANGE_CONTROLLER";
    /// <summary>
    /// Slots 0 and 1 of the message data that AssignNewControlType fills with the control type and
    /// the gamepad type.
    /// </summary>
    public int NEW_CONTROLLER_TYPE = 0;
    public int NEW_GAMEPAD_TYPE = 1;

    public CONTROL_TYPE[] activeControllerType { get; private set; }
    public GAMEPAD_TYPE[] activeGamepadType { get; private set; }
    public Player[] players;

    void Awake()
    {
        // The cursor lock is chosen once, from the fullscreen state at startup.
        if (Screen.fullScreen)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
        activeControllerType = new CONTROL_TYPE[MAX_PLAYER_AMOUNT];
        activeGamepadType = new GAMEPAD_TYPE[MAX_PLAYER_AMOUNT];
        players = new Player[MAX_PLAYER_AMOUNT];
        // Every slot starts as UNDETERMINED, so the first input of any kind counts as a change and
        // sends a message.
        for (int i = 0; i < activeControllerType.Length; i++)
        {
            activeControllerType[i] = CONTROL_TYPE.UNDETERMINED;
            players[i] = ReInput.players.GetPlayer(i);
            activeGamepadType[i] = GAMEPAD_TYPE.OTHER;
        }

        base.Awake();
    }
    // Start is called before the first frame update
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        // Only player 0 is polled, which covers every slot while MAX_PLAYER_AMOUNT is 1.
        PollForControllerChange(0);
    }

    public void PollForControllerChange(int pnum)
    {
        // Mouse and keyboard are checked first and return early, so when a key and a gamepad
        // button are pressed in the same frame, mouse and keyboard wins.
        if(ReInput.controllers.Mouse.GetAnyButton() || ReInput.controllers.Keyboard.GetAnyButton())
        {
            AssignNewControlType(pnum, CONTROL_TYPE.MOUSE_AND_KEYBOARD);
            Cursor.visible = true;
            return;
        }

        // A player who already owns a joystick switches on any button or negative button press.
        // Otherwise, if any joystick is connected, a pressed one is claimed first.
        if(players[pnum].controllers.joystickCount > 0)
        {
            if (players[pnum].GetAnyButton() || players[pnum].GetAnyNegativeButton())
            {
                Cursor.visible = false;
                AssignNewControlType(pnum, CONTROL_TYPE.GAMEPAD);
            }
        }
        else if(ReInput.controllers.Joysticks.Count > 0)
        {
            if (AssignFreeController(pnum))
            {
                Cursor.visible = false;
                AssignNewControlType(pnum, CONTROL_TYPE.GAMEPAD);
            }
        }
    }

    public void AssignNewControlType(int pnum, CONTROL_TYPE newControlType)
    {
        // Returning on an unchanged type keeps the per-frame polling from sending a message every
        // frame.
        if(activeControllerType[pnum] == newControlType)
        {
            return;
        }

        Debug.Log("Changed controller to " + newControlType);
        // Update active type
        activeControllerType[pnum] = newControlType;

        if(newControlType == CONTROL_TYPE.GAMEPAD)
        {
            // Every switch to gamepad records the gamepad type as XBOX; no other type is set here.
            activeGamepadType[pnum] = GAMEPAD_TYPE.XBOX;
        }

        // Create correct message depending on new type
        ObserverEngine.ObserverMessage newControllerMessage = new ObserverEngine.ObserverMessage(CONTROLLER_CHANGE);
        newControllerMessage.data[NEW_CONTROLLER_TYPE] = activeControllerType[pnum];
        newControllerMessage.data[NEW_GAMEPAD_TYPE] = activeGamepadType[pnum];
        // Send the message to observer engine
        ObserverEngine.instance.SendGameMessage(CONTROLLER_CHANNEL, newControllerMessage);
    }

    public bool AssignFreeController(int pnum)
    {
        // Takes the first joystick with a pressed button. If no player has it, it is added to this
        // player with removal from others and true is returned. If it is already assigned, true is
        // returned only when this player holds it; otherwise the search goes on. The result is
        // false when no pressed joystick qualifies.
        foreach(Joystick j in ReInput.controllers.Joysticks)
        {
            if(j.GetAnyButton())
            {
                if(!ReInput.controllers.IsJoystickAssigned(j))
                {
                    ReInput.players.GetPlayer(pnum).controllers.AddController(j, true); //this adds the controller to our specific player
                    return true;
                }
                else
                {
                    if(players[pnum] != null)
                    {
                        if(players[pnum].controllers.ContainsController(j))
                            return true;
                    }
                }
            }
        }
        return false;
    }
}
