/*
 * Maps game controls to fixed input names and turns those names into on-screen prompt text. The
 * string getters return constant action and axis names that GetButtonIconName hands to Rewired's
 * controller maps, so each prompt follows whichever device a player last used. Keyboard and mouse
 * give translated movement hints or a key code name, and joysticks give TextMeshPro sprite tags
 * from GetXboxKeyNames. With several players, their prompts are joined with a slash. The integer
 * constants and AXIS_NAMES describe a layout of six controls per player for two players.
 */
using UnityEngine;
using Rewired;

public class PlayerInputAxes
{

    /// <summary>
    /// Number of controls per player; AXIS_NAMES holds one run of this many names for each player.
    /// </summary>
    public const int TOTAL_CONTROLS = 6;

    //alignment consts
    public const int HORIZONTAL = 0;
    public const int VERTICAL = 1;

    //control constants
    public const int FIRE = 2;
    public const int SPECIAL = 3;
    public const int REPOSITION = 4;
    public const int PICKUP = 5;

    public const float DEAD_ZONE = 0.33f;

    public static readonly string AXIS_SUBMIT = "Submit";

    /// <summary>
    /// Two runs of TOTAL_CONTROLS names, P1 first and then P2, each in the order of the index
    /// constants HORIZONTAL through PICKUP.
    /// </summary>
    public static readonly string[] AXIS_NAMES =
    {
        "P1_Horizontal", "P1_Vertical", "P1_Fire", "P1_Speacial", "P1_Reposition", "P1_Pickup",
        "P2_Horizontal", "P2_Vertical", "P2_Fire", "P2_Speacial", "P2_Reposition", "P2_Pickup"
    };

    public static string GetXSpecialButtonName()
    {
        return "XSpecial";
    }

    public static string GetYSpecialButtonName()
    {
        return "YSpecial";
    }

    public static string GetCharacterMenuButtonName()
    {
        return "CharacterMenu";
    }

    public static string GetHMovementAxis()
    {
        return "Move Horizontal";
    }

    public static string GetVMovementAxis()
    {
        return "Move Vertical";
    }

    public static string GetHScrollAxis()
    {
        return "Scroll Horizontal";
    }

    public static string GetVScrollAxis()
    {
        return "Scroll Vertical";
    }

    /// <summary>
    /// The playerNum parameters here and in the getters below are ignored, so every player gets the
    /// same name. GetButtonIconName tells players apart by their Player object instead.
    /// </summary>
    public static string GetConfirmButtonName(int playerNum = 0)
    {
        return "Confirm";
    }

    public static string GetFireButtonName(int playerNum)
    {
        return "Attack";
    }

    public static string GetSpecialButtonName(int playerNum)
    {
        return "Special";
    }

    public static string GetPauseButtonName()
    {
        return "Pause";
    }

    public static string GetPickupButton(int playerNum)
    {
        return "Pickup";
    }

    public static string GetFormationChangeButton(int playerNum)
    {
        return "Formation Change";
    }

    public static string GetR1SpecialName()
    {
        return "R1Special";
    }

    public static string GetR2SpecialName()
    {
        return "R2Special";
    }

    public static string GetL1SpecialName()
    {
        return "L1Special";
    }

    public static string GetL2SpecialName()
    {
        return "L2Special";
    }

    /// <summary>
    /// Compares keyName with the getters' action names; since those are constant strings, the
    /// argument 0 makes no difference. Only the horizontal movement axis gets a translated d-pad
    /// hint. Vertical movement, confirm and any other name fall through to an empty string.
    /// </summary>
    private static string GetXboxKeyNames(string keyName)
    {
        if (keyName == GetHMovementAxis())
        {
            return TranslationHandler.Translate("d_pad");
        }
        else if (keyName == GetFireButtonName(0))
        {
            // TextMeshPro sprite tag; it renders an icon only if the text's sprite asset has a
            // sprite with this name.
            return "<sprite name=\"xbox_a\">";
        }
        else if (keyName == GetSpecialButtonName(0))
        {
            return "<sprite name=\"xbox_b\">";
        }
        else if (keyName == GetPickupButton(0))
        {
            return "<sprite name=\"xbox_y\">";
        }
        else if (keyName == GetFormationChangeButton(0))
        {
            return "<sprite name=\"xbox_x\">";
        }
        return string.Empty;
    }

    private static string GetSwitchKeyBasedOnGUID(string keyName, Controller c)
    {
        //Switch icons are not in the font and Switch is currently not implemented for this game
        return "N/A";
    }

    /// <summary>
    /// Builds the same per-player, slash-joined prompt as GetButtonIconName, but each button goes
    /// through GetSwitchKeyBasedOnGUID, so every non-movement entry is "N/A". Each player's
    /// controller is chosen in this order: their last active controller, then player 0's first
    /// joystick, then player 0's controller enumerator.
    /// </summary>
    private static string GetSwitchKeyNames(string keyName, Player[] playerInputs)
    {
        if (keyName == GetHMovementAxis())
        {
            return TranslationHandler.Translate("switch_keyname_dpad");
        }
        else if (playerInputs.Length > 1)
        {
            string output = string.Empty;
            for(int i = 0; i < playerInputs.Length; i++)
            {
                if(playerInputs[i].controllers.GetLastActiveController() != null)
                {
                    output += GetSwitchKeyBasedOnGUID(keyName, playerInputs[i].controllers.GetLastActiveController());
                } else if(playerInputs[0].controllers.Joysticks.Count > 0)
                {
                    output += GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Joysticks[0]);
                } else
                {
                    output += GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Controllers.GetEnumerator().Current);
                }
                // The slash is added only after the first entry, so two players give "a/b".
                if(i == 0)
                {
                    output += "/";
                }
            }
            return output;
        } else
        {
            if(playerInputs[0].controllers.GetLastActiveController() != null)
            {
                return GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.GetLastActiveController());
            }
            else if(playerInputs[0].controllers.Joysticks.Count > 0)
            {
                return GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Joysticks[0]);
            }
            return GetSwitchKeyBasedOnGUID(keyName, playerInputs[0].controllers.Controllers.GetEnumerator().Current);
        }
    }

    public static string GetCancelButtonName()
    {
        return "Cancel";
    }

    public static string GetNewCaravanButtonHotkey()
    {
        return "New Caravan Objective";
    }

    /// <summary>
    /// Returns prompt text for the action keyName as it appears on each player's current device.
    /// With several players, each player's text is concatenated with a slash after the first. With
    /// one player, the result is an empty string when there is no active controller or when the
    /// controller is not a keyboard, mouse or joystick.
    /// </summary>
    public static string GetButtonIconName(string keyName, Player[] playerInputs)
    {
        if (playerInputs.Length > 1)
        {
            string output = string.Empty;
            for(int i = 0; i < playerInputs.Length; i++)
            {
                Controller c = playerInputs[i].controllers.GetLastActiveController();
                if(c == null)
                {
                    // A player who has not used any controller yet falls back to the keyboard with
                    // id i + 1, so player 0 asks for keyboard 1.
                    c = playerInputs[i].controllers.GetController<Keyboard>(i + 1);
                }

                switch (c.type)
                {
                    case Rewired.ControllerType.Keyboard:
                    case Rewired.ControllerType.Mouse:
                        // Movement is shown as two key groups: player 0 gets the WASD text and
                        // every later player gets the arrow keys text.
                        if (keyName == GetHMovementAxis())
                        {
                            if (i == 0) output += TranslationHandler.Translate("wasd");
                            else output += TranslationHandler.Translate("arrow_keys");
                        }
                        else
                        {
                            // Takes the first map of category 0 on this controller, then the first
                            // button map bound to the action, and prints its Unity KeyCode name,
                            // such as "Space" for KeyCode.Space.
                            output += playerInputs[i].controllers.maps.GetFirstMapInCategory(c, 0).GetFirstButtonMapWithAction(keyName).keyboardKeyCode.ToString();
                        }
                        break;
                    case Rewired.ControllerType.Joystick:
                        output += GetXboxKeyNames(keyName);
                        break;
                }
                if (i == 0)
                {
                    output += "/";
                }
            }
            return output;
        } else
        {
            Controller c = playerInputs[0].controllers.GetLastActiveController();
            if (c == null) return string.Empty;
            switch (c.type)
            {
                case Rewired.ControllerType.Keyboard:
                case Rewired.ControllerType.Mouse:
                    // A lone keyboard player may use either key group, so both hints are joined.
                    if (keyName == GetHMovementAxis()) return TranslationHandler.Translate("wasd") + "/" + TranslationHandler.Translate("arrow_keys");
                    return playerInputs[0].controllers.maps.GetFirstMapInCategory(c, 0).GetFirstButtonMapWithAction(keyName).keyboardKeyCode.ToString();
                case Rewired.ControllerType.Joystick:
                    return GetXboxKeyNames(keyName);
            }
        }
        return string.Empty;
    }

}
