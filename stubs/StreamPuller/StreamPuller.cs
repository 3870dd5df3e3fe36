// A plain stand-in for the stream-puller library that 006's PullStreamCapturer uses, which can't be
// had. It pulls only from a stream on this machine: it connects over TCP to the address's host and
// port, which must be this machine, and reads packets of [type byte][length, 4 bytes little-endian]
// [payload]: type 1 an H.264 frame (width, height as 4-byte ints, key-frame byte, then the frame),
// type 2 a PCM block, type 3 the audio parameters (bits per sample, channels, sample rate as 4-byte
// ints). When the stream ends or fails it raises Disconnected.
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ESBasic;

namespace Oraycn.NPuller
{
    public interface IStreamPuller
    {
        event CbSimple Disconnected;
        event CbGeneric<int, int, int> AudioParasGot;
        event CbGeneric<byte[]> PcmFrameGot;
        event CbGeneric<byte[], Size, bool> H264FrameGot;

        void Initialize(string streamUrl);

        void Close();
    }

    public static class PullerFactory
    {
        public static IStreamPuller CreatePuller()
        {
            return new StreamPuller();
        }
    }

    internal class StreamPuller : IStreamPuller
    {
        private TcpClient client;
        private volatile bool closed;

        public event CbSimple Disconnected;
        public event CbGeneric<int, int, int> AudioParasGot;
        public event CbGeneric<byte[]> PcmFrameGot;
        public event CbGeneric<byte[], Size, bool> H264FrameGot;

        public void Initialize(string streamUrl)
        {
            Uri uri = new Uri(streamUrl);
            IPAddress[] addresses = Dns.GetHostAddresses(uri.Host);
            if (addresses.Length == 0 || !IPAddress.IsLoopback(addresses[0]))
            {
                throw new ArgumentException("the stand-in pulls only from a stream on this machine: " + streamUrl);
            }
            this.client = new TcpClient();
            this.client.Connect(addresses[0], uri.Port);
            new Thread(this.Pull) { IsBackground = true }.Start();
        }

        public void Close()
        {
            this.closed = true;
            if (this.client != null)
            {
                this.client.Close();
            }
        }

        private void Pull()
        {
            try
            {
                BinaryReader reader = new BinaryReader(this.client.GetStream());
                while (!this.closed)
                {
                    byte type = reader.ReadByte();
                    byte[] payload = reader.ReadBytes(reader.ReadInt32());
                    BinaryReader body = new BinaryReader(new MemoryStream(payload));
                    if (type == 1)
                    {
                        Size size = new Size(body.ReadInt32(), body.ReadInt32());
                        bool keyFrame = body.ReadByte() != 0;
                        this.H264FrameGot?.Invoke(body.ReadBytes(payload.Length - 9), size, keyFrame);
                    }
                    else if (type == 2)
                    {
                        this.PcmFrameGot?.Invoke(payload);
                    }
                    else if (type == 3)
                    {
                        this.AudioParasGot?.Invoke(body.ReadInt32(), body.ReadInt32(), body.ReadInt32());
                    }
                }
            }
            catch (Exception)
            {
            }
            if (!this.closed)
            {
                this.Disconnected?.Invoke();
            }
        }
    }
}
