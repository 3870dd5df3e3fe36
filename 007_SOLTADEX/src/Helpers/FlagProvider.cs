/*
 * Exposes two static methods that always return true and false respectively.
 */
namespace Helpers
{
	internal class FlagProvider
	{
		public FlagProvider()
		{
		}

		internal static bool IsTrue()
		{
			return true;
		}

		internal static bool IsFalse()
		{
			return false;
		}
	}
}
