/*
 * Reads and writes a 4-byte packet header. Byte 0 is the type, byte 1 is the identity, and bytes 2
 * and 3 are both 255 as a marker.
 */
namespace PacketFraming
{
  internal class PacketHeader
  {
    public const int HeaderSize = 4;
    private byte type = (byte) 0;
    private byte identity = (byte) 0;

    public byte Type() => this.type;

    public void SetType(byte a) => this.type = a;

    public byte Identity() => this.identity;

    public void SetIdentity(byte a) => this.identity = a;

    public PacketHeader(byte gramType, byte _identity)
    {
      this.type = gramType;
      this.identity = _identity;
    }

    public static PacketHeader Parse(byte[] a)
    {
      // Example: {7, 2, 255, 255} gives type 7 and identity 2. A shorter array, or any marker byte
      // other than 255, gives null.
      if (a.Length < 4 || (int) a[2] != (int) byte.MaxValue || (int) a[3] != (int) byte.MaxValue)
        return (PacketHeader) null;
      byte newGramType = a[0];
      byte newIdentity = a[1];
      return new PacketHeader(newGramType, newIdentity);
    }

    /// <summary>
    /// The caller must supply an array of at least HeaderSize bytes. Only the first four bytes are
    /// written.
    /// </summary>
    public void WriteTo(byte[] a)
    {
      a[0] = this.type;
      a[1] = this.identity;
      a[2] = byte.MaxValue;
      a[3] = byte.MaxValue;
    }
  }
}
