/*
 * Int-backed on/off switch; Off is 0, so a default value reads as Off.
 */
namespace App.ToggleOptions
{
	internal enum ToggleOption : int
	{
		Off = 0,
		On = 1
	}
}
