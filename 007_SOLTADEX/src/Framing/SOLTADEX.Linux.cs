using App.Localization;
using CFm92tFBFhEyrFTQcoS;
using CT59ICFV97L7sANf2hy;
using ESBasic;
using ESBasic.ObjectManagement.Managers;
using ESBasic.Threading.Engines;
using gJMLUJalRQcNlfFGhv0;
using SOLTADEX.Communication.Basic;
using QaPgesakGP5Bab4DGIy;
using rH671qat61UCjHHTK6b;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using XimRRWvr8JEIiEvHXwb;
using zrMOjIvD6agCWrmxNdk;
namespace Framing
{
    internal sealed class FrameAssembler : ReaderBase
    {
        public bool? GetFinalFlag()
        {
            return this.webSocketMode;
        }

        public void SetFinalFlag(bool? value)
        {
            this.webSocketMode = value;
        }

        public bool IsComplete()
        {
            return this.complete;
        }

        public FrameAssembler(Stream stream, int bufferSize, int headerSize, IPEndPoint endPoint, CbGeneric<IAsyncSession, Message> handler, int timeoutMillisecond) : base(stream, endPoint, handler, timeoutMillisecond)
        {
            this.headerSize = 0;
            this.position = 0;
            this.webSocketMode = default;
            this.complete = false;
            this.fragments = new List<byte[]>();
            this.headerSize = headerSize;
            this.buffer = new byte[bufferSize];
        }

        public byte[] Buffer()
        {
            return this.buffer;
        }

        public int Position()
        {
            return this.position;
        }

        public int Remaining()
        {
            return this.buffer.Length - this.position;
        }

        public void Advance(int count)
        {
            this.position += count;
        }

        public MessagePacket ReadNext()
        {
            // Mode is undecided until the first data arrives. Null means the first bytes may be an
            // HTTP upgrade request rather than a binary packet.
            if (this.webSocketMode == null)
            {
                string text = TextCodec.wdEO62J73uC().eBY0PiP7bEx(this.buffer, 0, this.position);
                // A one-character decode is treated as too little to classify, so detection waits
                // for more bytes.
                if (text.Length == 1)
                {
                    return null;
                }
                this.webSocketMode = new bool?(text.ToLower().Contains(ResourceStringLoader.LoadResourceString(50806)));
                if (this.webSocketMode.Value)
                {
                    ContentHeader handshake = new ContentHeader(text);
                    // The handshake request is dropped from the buffer before the reply is
                    // written, so those bytes are never parsed as a frame.
                    this.position = 0;
                    byte[] bytes = TextCodec.wdEO62J73uC().hpC0PGmCcI3(handshake.QyeON7tcf3L());
                    this.GetStream().Write(bytes, 0, bytes.Length);
                    return null;
                }
            }
            bool value = this.webSocketMode.Value;
            if (value)
            {
                // Frames are collected until one whose header reports IsRequest. Only then are the
                // collected fragments joined into one payload.
                while (true)
                {
                    int consumed = 0;
                    MessageDecoder frame = MessageDecoder.TryDecode(this.buffer, this.position, out consumed);
                    // A null frame means the buffered bytes do not yet hold a whole frame.
                    // Fragments already collected are kept for the next call.
                    if (frame == null)
                    {
                        return null;
                    }
                    // Kind 8 marks the connection as complete. The frame is not consumed, and no
                    // packet is produced.
                    if (frame.Header.Kind() == 8)
                    {
                        this.complete = true;
                        return null;
                    }
                    this.Consume(consumed);
                    this.fragments.Add(frame.Content);
                    if (frame.Header.IsRequest())
                    {
                        break;
                    }
                }
                byte[] payload = null;
                // A single fragment is used as is, which avoids a copy. With several fragments,
                // the payload is their concatenation in arrival order. For example, fragments of 3
                // and 5 bytes give an 8-byte payload.
                if (this.fragments.Count == 1)
                {
                    payload = this.fragments[0];
                }
                else
                {
                    int total = 0;
                    for (int i = 0; i < this.fragments.Count; i++)
                    {
                        total += this.fragments[i].Length;
                    }
                    payload = new byte[total];
                    int offset = 0;
                    for (int i = 0; i < this.fragments.Count; i++)
                    {
                        System.Buffer.BlockCopy(this.fragments[i], 0, payload, offset, this.fragments[i].Length);
                        offset += this.fragments[i].Length;
                    }
                }
                this.fragments.Clear();
                Info2.MessageHeaderFormat messageHeader = Info2.MessageHeaderFormat.Parse(payload, 0);
                // A client type already set to WxSocket is kept. Any other value is replaced based
                // on the stream: an SslStream gives WxSocket and any other stream gives PCSocket.
                if (messageHeader.GetClientType() != ClientType.WxSocket)
                {
                    messageHeader.SetClientType((this.GetStream() is SslStream) ? ClientType.WxSocket : ClientType.PCSocket);
                }
                return new MessagePacket(messageHeader, payload, messageHeader.GetBodyOffset(), this.Rt40JhAxCQO());
            }
            if (this.position < this.headerSize)
            {
                return null;
            }
            Info2.MessageHeaderFormat header = Info2.MessageHeaderFormat.Parse(this.buffer, 0);
            int bodyOffset = header.GetBodyOffset();
            int bodyLength = header.GetBodyLength();
            // Negative values or an offset past the buffer come from a malformed header. No packet
            // is returned and nothing is consumed.
            if (bodyOffset < 0 || bodyLength < 0 || bodyOffset > this.buffer.Length)
            {
                return null;
            }
            // A header-only packet consumes bytes up to the body offset and carries a null body.
            if (bodyLength == 0)
            {
                if (bodyOffset > this.position)
                {
                    return null;
                }
                this.Consume(bodyOffset);
                return new MessagePacket(header, (DataBuffer)null, this.Rt40JhAxCQO());
            }
            // Both checks are needed. This one requires the buffer to hold at least a header plus
            // the body length. The next one bounds the copy by the header-supplied body offset.
            // The long casts keep a large body length from overflowing the sum into a negative
            // value.
            if ((long)this.position < (long)this.headerSize + bodyLength)
            {
                return null;
            }
            if ((long)bodyOffset + bodyLength > this.position)
            {
                return null;
            }
            byte[] body = new byte[bodyLength];
            System.Buffer.BlockCopy(this.buffer, bodyOffset, body, 0, bodyLength);
            this.Consume(bodyOffset + bodyLength);
            return new MessagePacket(header, body, 0, this.Rt40JhAxCQO());
        }

        /// <summary>
        /// Moves the unread tail to the front of the buffer, so the next message always starts at
        /// index 0. For example, with position 10 and count 4, bytes 4..9 move to 0..5 and position
        /// becomes 6.
        /// </summary>
        private void Consume(int count)
        {
            if (this.position != count)
            {
                System.Buffer.BlockCopy(this.buffer, count, this.buffer, 0, this.position - count);
            }
            this.position -= count;
        }

        public override void Inflate(ref byte[] data)
        {
            // Only frames in WebSocket mode are unwrapped. In binary or undecided mode the data is
            // left unchanged.
            if (this.webSocketMode != null && this.webSocketMode.Value)
            {
                MessageDecoder decoder = new MessageDecoder(data, true);
                data = decoder.tDlOkFAExVE();
            }
        }

        public bool IsFull()
        {
            return this.buffer.Length == this.position;
        }

        public void Reset()
        {
            this.position = 0;
        }

        private int headerSize;

        private int position;

        private byte[] buffer;

        private bool? webSocketMode;

        private bool complete;

        private List<byte[]> fragments;
    }

}
namespace Expiration
{
    internal class ExpiringKeyCleaner : BaseCycleEngine
    {
        public void Track(string key)
        {
            this.trackedKeys.Add(key, DateTime.Now);
        }

        public bool IsTracked(string key)
        {
            return this.trackedKeys.Contains(key);
        }

        /// <summary>
        /// The comparison is strict, so a key aged exactly timeoutSeconds is kept for one more
        /// cycle.
        /// </summary>
        private bool IsExpired(DateTime time)
        {
            return (DateTime.Now - time).TotalSeconds > (double)this.timeoutSeconds;
        }

        /// <summary>
        /// Each cycle drops keys tracked for longer than timeoutSeconds. Returning true keeps the
        /// engine cycling.
        /// </summary>
        protected override bool DoDetect()
        {
            bool result;
            if (this.trackedKeys.Count != 0)
            {
                this.trackedKeys.RemoveByPredication(new Predicate<DateTime>(this.IsExpired));
            }
            result = true;
            return result;
        }

        private ObjectManager<string, DateTime> trackedKeys;

        private int timeoutSeconds;
    }

}
namespace ProtocolDefinitions
{
    internal class ProtocolConstants
    {
    }
}
namespace Protocol
{
    internal class HeaderFlags
    {
        public bool IsRequest()
        {
            return this.request;
        }

        public bool IsReply()
        {
            return this.reply;
        }

        public bool IsBroadcast()
        {
            return this.broadcast;
        }

        public bool IsSecure()
        {
            return this.secure;
        }

        public sbyte Kind()
        {
            return this.kind;
        }

        public bool IsCompressed()
        {
            return this.compressed;
        }

        public sbyte Mask()
        {
            return this.mask;
        }

        /// <summary>
        /// Byte 0 holds request, reply, broadcast and secure in its high four bits, with kind XORed
        /// into the low bits. Byte 1 holds compressed in bit 7, with mask XORed in. A kind or mask
        /// outside 0..15 or 0..127 respectively would flip flag bits. For example, request with
        /// kind 8 gives 0x88.
        /// </summary>
        public byte[] ToBytes()
        {
            byte[] array = new byte[2];
            bool flag = this.request;
            if (flag)
            {
                array[0] ^= 128;
            }
            bool flag2 = this.reply;
            if (flag2)
            {
                array[0] ^= 64;
            }
            bool flag3 = this.broadcast;
            if (flag3)
            {
                array[0] ^= 32;
            }
            bool flag4 = this.secure;
            if (flag4)
            {
                array[0] ^= 16;
            }
            array[0] ^= (byte)this.kind;
            bool flag5 = this.compressed;
            if (flag5)
            {
                array[1] ^= 128;
            }
            array[1] ^= (byte)this.mask;
            return array;
        }

        private bool request;

        private bool reply;

        private bool broadcast;

        private bool secure;

        private sbyte kind;

        private bool compressed;

        private sbyte mask;
    }

}
