//Indices of KeyBinding.buttons, in the order of KeyBinding's default fields
public enum AllButtons
{
	/// <summary>
	/// Values index KeyBinding.buttons, so reordering shifts every later index; for example, Pause
	/// is 10.
	/// </summary>
	Confirm, Cancel, NextSlot, PrevSlot, UseItem, NextRightMenu, Attack_Spd, Attack_Str, Attack_Spec, Run, Pause, Inventory, GetTarget
}
