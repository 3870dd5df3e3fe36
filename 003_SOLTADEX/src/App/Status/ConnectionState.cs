/*
 * Connection states backed by byte, so each value fits in one byte.
 */
namespace App.Status
{
	internal enum ConnectionState : byte
	{
		Idle = 0,
		Connecting = 1,
		Connected = 2,
		Closed = 3
	}
}
