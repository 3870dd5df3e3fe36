/*
 * Converts between text and bytes by decoding a byte range and encoding a string.
 */
namespace Codec.Text
{
    /// <summary>
    /// 编码和解码的操作应该“对称”，微信的编码器比较特殊，可以在这里自定义编码解码机制.
    /// </summary>
    internal interface ITextCodec
    {
        string DecodeText(byte[] buffer, int offset, int count);
        byte[] EncodeText(string text);
    }
}
