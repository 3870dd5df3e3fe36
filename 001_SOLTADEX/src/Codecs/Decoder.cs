namespace Codecs
{
    /// <summary>
    /// ParsedMessage exposes this type as its text codec, so both directions must agree.
    /// </summary>
    internal interface Decoder
    {
        string Decode(byte[] p0, int p1, int p2);

        byte[] Encode(string p0);
    }
}
