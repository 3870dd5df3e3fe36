/*
 * Enum with a single member, None, whose value is 0.
 */
namespace ServerOptions2
{
	internal enum ServerOption
	{
		None
	}
}
