using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Protocol.Payloads.Text
{
    internal partial class TextPayload : MessageBase
    {
        private string text;

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public string GetText()
        {
            return this.text;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public void SetText(string value)
        {
            this.text = value;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public int GetSerializedSize()
        {
            if (string.IsNullOrEmpty(this.text))
            {
                return 0;
            }
            return Encoding.UTF8.GetBytes(this.text).Length;
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize(byte[] buffer, int offset)
        {
            if (string.IsNullOrEmpty(this.text))
            {
                return;
            }
            byte[] textBytes = Encoding.UTF8.GetBytes(this.text);
            Buffer.BlockCopy(textBytes, 0, buffer, offset, textBytes.Length);
        }

        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static TextPayload Deserialize(byte[] buffer, int offset, int length)
        {
            if (buffer.Length - offset <= 0)
            {
                return new TextPayload("");
            }
            string text = Encoding.UTF8.GetString(buffer, offset, buffer.Length - offset);
            return new TextPayload(text);
        }
    }
}
