// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ESBasic.Security
{
    /// <summary>AES with a key made from the given text; the output is base64 of the IV followed by the cipher text.</summary>
    public static class CommonEncrypter
    {
        public static string EnAES(string text, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey.From(key);
                aes.GenerateIV();
                using (MemoryStream stream = new MemoryStream())
                {
                    stream.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(stream, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(text);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }
    }

    public static class CommonDecrypter
    {
        public static string DeAES(string cipherText, string key)
        {
            byte[] data = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = AesKey.From(key);
                byte[] iv = new byte[aes.BlockSize / 8];
                Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
                aes.IV = iv;
                using (MemoryStream stream = new MemoryStream(data, iv.Length, data.Length - iv.Length))
                using (CryptoStream crypto = new CryptoStream(stream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }

    internal static class AesKey
    {
        internal static byte[] From(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }
    }
}
