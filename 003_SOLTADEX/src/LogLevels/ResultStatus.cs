/*
 * Enum whose only member, None, has the explicit value 3 rather than 0.
 */
namespace LogLevels
{
	internal enum ResultStatus
	{
		None = 3
	}
}
