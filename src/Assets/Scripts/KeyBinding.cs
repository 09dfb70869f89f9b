/*
 * Keeps three bindings for each AllButtons action (a primary key and two alternatives), stores
 * them in PlayerPrefs and mirrors them in one flat static KeyCode array. Awake writes the
 * inspector defaults to PlayerPrefs on first run, then LoadKeyBinding fills the array. The static
 * GetButton queries read that array and reach allButtonsLength through Instance, so Awake must
 * have run before they are used. SetButton changes a binding in both places, but other code that
 * writes the same PlayerPrefs keys must call LoadKeyBinding afterwards for the array to follow.
 */
using System;
using UnityEngine;

public class KeyBinding : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and read by every static method for allButtonsLength, and by LoadDefault for
	/// the inspector defaults.
	/// </summary>
	public static KeyBinding Instance;
	/// <summary>
	/// Inspector values that LoadDefault copies into PlayerPrefs under "key_" plus the action name;
	/// the Alt_ and Alt2_ groups below go under "key_alt_" and "key_alt2_".
	/// </summary>
	[Header("Defaults")]
	public KeyCode Confirm;
	public KeyCode Cancel, NextSlot, PrevSlot, UseItem, NextRightMenu, Attack_Spd, Attack_Str, Attack_Spec, Run, Pause, Inventory, GetTarget;
	[Header("Alternatives")]
	public KeyCode Alt_Confirm;
	public KeyCode Alt_Cancel, Alt_NextSlot, Alt_PrevSlot, Alt_UseItem, Alt_NextRightMenu, Alt_Attack_Spd, Alt_Attack_Str, Alt_Attack_Spec, Alt_Run, Alt_Pause, Alt_Inventory, Alt_GetTarget;

	[Header("Alternatives 2")]
	public KeyCode Alt2_Confirm;
	public KeyCode Alt2_Cancel, Alt2_NextSlot, Alt2_PrevSlot, Alt2_UseItem, Alt2_NextRightMenu, Alt2_Attack_Spd, Alt2_Attack_Str, Alt2_Attack_Spec, Alt2_Run, Alt2_Pause, Alt2_Inventory, Alt2_GetTarget;


	/// <summary>
	/// Number of members in AllButtons, which is also the size of each of the three blocks in
	/// buttons.
	/// </summary>
	private int allButtonsLength;
	/// <summary>
	/// Holds three blocks of allButtonsLength entries in a row: primary, then alt, then alt2. The
	/// binding for action a in alternative k sits at allButtonsLength * k + a; with 13 actions, for
	/// instance, action 2 in alternative 1 is at index 15.
	/// </summary>
	public static KeyCode[] buttons;

	private void Awake()
	{
		// Instance and allButtonsLength must be set before LoadDefault and LoadKeyBinding run,
		// because both read them.
		Instance = this;
		allButtonsLength = Enum.GetNames(typeof(AllButtons)).Length;
		
		// LoadDefault writes the alt2 key of GetTarget last, so its presence is taken to mean the
		// defaults were already saved; without this check every start would overwrite the player's
		// rebinds.
		if (!PlayerPrefs.HasKey(("key_alt2_" + AllButtons.GetTarget)))
			LoadDefault();
		
		LoadKeyBinding();
	}

	public static bool GetButtonDown (int button, bool onlyGamepad = false)
	{
		// If no key went down this frame, none of the bindings can have, so the array lookups are
		// skipped and false is returned.
		if(Input.anyKeyDown)
        {
			// With onlyGamepad the primary block is skipped and only the two alternative blocks
			// are checked.
			if (onlyGamepad)
				return (Input.GetKeyDown(buttons[Instance.allButtonsLength + button]) || Input.GetKeyDown(buttons[Instance.allButtonsLength*2 + button]));
			else
				return Input.GetKeyDown(buttons[button]) || Input.GetKeyDown(buttons[Instance.allButtonsLength + button]) || Input.GetKeyDown(buttons[Instance.allButtonsLength * 2 + button]);
		}

		return false;
	}

	/// <summary>
	/// Works like GetButtonDown for keys being held, but without the anyKeyDown shortcut; button is
	/// an AllButtons value as an int.
	/// </summary>
	public static bool GetButton (int button, bool onlyGamepad = false)
	{
		if (onlyGamepad)
			return (Input.GetKey(buttons[Instance.allButtonsLength + button]) || Input.GetKey(buttons[Instance.allButtonsLength * 2 + button]));
		else
			return Input.GetKey(buttons[button]) || Input.GetKey(buttons[Instance.allButtonsLength + button]) || Input.GetKey(buttons[Instance.allButtonsLength * 2 + button]);
	}

	public static bool GetButtonUp (int button, bool onlyGamepad = false)
	{
		if (onlyGamepad)
			return (Input.GetKeyUp(buttons[Instance.allButtonsLength + button]) || Input.GetKeyUp(buttons[Instance.allButtonsLength * 2 + button]));
		else
			return Input.GetKeyUp(buttons[button]) || Input.GetKeyUp(buttons[Instance.allButtonsLength + button]) || Input.GetKeyUp(buttons[Instance.allButtonsLength * 2 + button]);
	}

	public static void SetButton (AllButtons key, KeyCode keyCode, int alternative)
	{
		if((int)key < buttons.Length)
        {
			// Updates the in-memory array and the saved pref together, so the change takes effect
			// without calling LoadKeyBinding. Alternative 1 uses the "key_alt_" prefix, 2 uses
			// "key_alt2_", and any other value uses "key_".
			buttons[Instance.allButtonsLength * alternative + (int)key] = keyCode;
			PlayerPrefs.SetInt("key_" + (alternative == 1 ? "alt_" : (alternative == 2 ? "alt2_" : String.Empty)) + key, (int)keyCode);
        }
	}

	/// <summary>
	/// Writes the inspector defaults for all three slots of every action listed here and overwrites
	/// any saved bindings; it leaves buttons unchanged, so LoadKeyBinding has to follow.
	/// </summary>
	public static void LoadDefault ()
    {
		PlayerPrefs.SetInt("key_" + AllButtons.Confirm, (int)KeyBinding.Instance.Confirm);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Confirm, (int)KeyBinding.Instance.Alt_Confirm);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Confirm, (int)KeyBinding.Instance.Alt2_Confirm);

		PlayerPrefs.SetInt("key_" + AllButtons.Cancel, (int)KeyBinding.Instance.Cancel);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Cancel, (int)KeyBinding.Instance.Alt_Cancel);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Cancel, (int)KeyBinding.Instance.Alt2_Cancel);

		PlayerPrefs.SetInt("key_" + AllButtons.NextSlot, (int)KeyBinding.Instance.NextSlot);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.NextSlot, (int)KeyBinding.Instance.Alt_NextSlot);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.NextSlot, (int)KeyBinding.Instance.Alt2_NextSlot);

		PlayerPrefs.SetInt("key_" + AllButtons.PrevSlot, (int)KeyBinding.Instance.PrevSlot);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.PrevSlot, (int)KeyBinding.Instance.Alt_PrevSlot);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.PrevSlot, (int)KeyBinding.Instance.Alt2_PrevSlot);

		PlayerPrefs.SetInt("key_" + AllButtons.UseItem, (int)KeyBinding.Instance.UseItem);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.UseItem, (int)KeyBinding.Instance.Alt_UseItem);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.UseItem, (int)KeyBinding.Instance.Alt2_UseItem);

		PlayerPrefs.SetInt("key_" + AllButtons.NextRightMenu, (int)KeyBinding.Instance.NextRightMenu);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.NextRightMenu, (int)KeyBinding.Instance.Alt_NextRightMenu);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.NextRightMenu, (int)KeyBinding.Instance.Alt2_NextRightMenu);

		PlayerPrefs.SetInt("key_" + AllButtons.Attack_Spd, (int)KeyBinding.Instance.Attack_Spd);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Attack_Spd, (int)KeyBinding.Instance.Alt_Attack_Spd);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Attack_Spd, (int)KeyBinding.Instance.Alt2_Attack_Spd);

		PlayerPrefs.SetInt("key_" + AllButtons.Attack_Str, (int)KeyBinding.Instance.Attack_Str);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Attack_Str, (int)KeyBinding.Instance.Alt_Attack_Str);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Attack_Str, (int)KeyBinding.Instance.Alt2_Attack_Str);

		PlayerPrefs.SetInt("key_" + AllButtons.Attack_Spec, (int)KeyBinding.Instance.Attack_Spec);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Attack_Spec, (int)KeyBinding.Instance.Alt_Attack_Spec);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Attack_Spec, (int)KeyBinding.Instance.Alt2_Attack_Spec);

		PlayerPrefs.SetInt("key_" + AllButtons.Run, (int)KeyBinding.Instance.Run);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Run, (int)KeyBinding.Instance.Alt_Run);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Run, (int)KeyBinding.Instance.Alt2_Run);

		PlayerPrefs.SetInt("key_" + AllButtons.Pause, (int)KeyBinding.Instance.Pause);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Pause, (int)KeyBinding.Instance.Alt_Pause);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Pause, (int)KeyBinding.Instance.Alt2_Pause);

		PlayerPrefs.SetInt("key_" + AllButtons.Inventory, (int)KeyBinding.Instance.Inventory);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.Inventory, (int)KeyBinding.Instance.Alt_Inventory);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.Inventory, (int)KeyBinding.Instance.Alt2_Inventory);

		PlayerPrefs.SetInt("key_" + AllButtons.GetTarget, (int)KeyBinding.Instance.GetTarget);
		PlayerPrefs.SetInt("key_alt_" + AllButtons.GetTarget, (int)KeyBinding.Instance.Alt_GetTarget);
		PlayerPrefs.SetInt("key_alt2_" + AllButtons.GetTarget, (int)KeyBinding.Instance.Alt2_GetTarget);
	}

	public static void LoadKeyBinding ()
	{
		// Each call replaces the array with a new one, so this can be rerun after the prefs
		// change; KeyContainer does so after each rebind.
		buttons = new KeyCode[Instance.allButtonsLength*3];
		
		for (int i = 0; i < Instance.allButtonsLength; i++)
		{
			// PlayerPrefs.GetInt returns 0 for a missing key, which casts to KeyCode.None, so an
			// unsaved slot matches no key.
			buttons[i] = (KeyCode)PlayerPrefs.GetInt("key_" + ((AllButtons)i).ToString());
		}
		for (int i = 0; i < Instance.allButtonsLength; i++)
		{
			buttons[Instance.allButtonsLength + i] = (KeyCode)PlayerPrefs.GetInt("key_alt_" + ((AllButtons)i).ToString());
		} for (int i = 0; i < Instance.allButtonsLength; i++)
        {
			buttons[Instance.allButtonsLength*2 + i] = (KeyCode)PlayerPrefs.GetInt("key_alt2_" + ((AllButtons)i).ToString());
		}
	}
}
