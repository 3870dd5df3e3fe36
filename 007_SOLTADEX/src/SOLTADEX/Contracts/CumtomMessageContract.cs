/*
 * Carries a message type number, a byte payload and a tag string.
 */
using SOLTADEX.Passive;

namespace SOLTADEX.Contracts
{
    public class CumtomMessageContract
    {
        public int MsgType { get; set; }
        public byte[] Msg { get; set; } 
        public string Tag { get; set; }
    }
}
