/*
 * On/off mode with the same 0 and 1 values as ToggleOption, kept as a distinct type.
 */
namespace App.Toggles
{
	internal enum ToggleMode : int
	{
		Off = 0,
		On = 1
	}
}
