/*
 * Writer that ignores all writes and always reports position zero.
 */
namespace Transport
{
	internal class NullWriter : MessageBase
    {
		public int Position()
		{
			return 0;
		}

		public void Write(byte[] buffer, int count)
		{
		}
	}
}
