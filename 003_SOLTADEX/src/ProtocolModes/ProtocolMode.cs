/*
 * Enum with a single member, None, whose value is 0.
 */
namespace ProtocolModes
{
	internal enum ProtocolMode
	{
		None
	}
}
