// A stand-in for the hidden strings of this code: it decodes nothing and returns no hidden text.
// A string given to it comes back as it is; a number comes back as its digits.
using System.Text;

namespace Resources
{
    public static class ResourceDecoder
    {
        public static string ReadEmbeddedString(int id)
        {
            return id.ToString();
        }
    }
}

namespace App.Localization
{
    public static class ResourceStringLoader
    {
        public static string LoadResourceString(int id)
        {
            return id.ToString();
        }
    }
}

public static class ResourceStrings
{
    public static string ev(string encoded)
    {
        return encoded;
    }

    public static string GetString(string encoded)
    {
        return encoded;
    }

    public static class StringTable
    {
        public static string jocHkRfkPeS(int id)
        {
            return id.ToString();
        }
    }
}

public static class TextDecoder
{
    public static string Decode(string encoded)
    {
        return encoded;
    }

    public static string ep(string encoded)
    {
        return encoded;
    }
}

public static class StringDecoder
{
    public static string Decode(string encoded)
    {
        return encoded;
    }
}

public class TextCodec
{
    public static string DecodeText(string encoded)
    {
        return encoded;
    }

    public static string Decode(string encoded)
    {
        return encoded;
    }

    public static string eu(string encoded)
    {
        return encoded;
    }

    // The text encoding that the messages and the WebSocket framing carry on the wire: plain UTF-8, no hidden string.
    private static readonly TextCodec instance = new TextCodec();

    public static TextCodec GetInstance()
    {
        return instance;
    }

    public static TextCodec wdEO62J73uC()
    {
        return instance;
    }

    public string DecodeString(byte[] buffer, int offset, int count)
    {
        return Encoding.UTF8.GetString(buffer, offset, count);
    }

    public byte[] EncodeString(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }

    public string eBY0PiP7bEx(byte[] buffer, int offset, int count)
    {
        return this.DecodeString(buffer, offset, count);
    }

    public byte[] hpC0PGmCcI3(string text)
    {
        return this.EncodeString(text);
    }
}

namespace UueqWruxxfoAWUOLXqy
{
    public static class ef
    {
        /// <summary>A hidden string called by no number or text: none is returned.</summary>
        public static string ahf()
        {
            return string.Empty;
        }
    }
}
