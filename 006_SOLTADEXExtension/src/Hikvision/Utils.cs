/*
 * Helpers for Hikvision MPEG program-stream data. IsIFrame checks an H.264 NAL unit type.
 * GetH246FromPS sorts one PES packet by its stream id and copies its payload into pH264. Only
 * video (0xE0) and audio (0xC0) packets return true. Pack headers (0xBA), other ids and empty or
 * null input return false.
 */
using System.Linq;

namespace SOLTADEX.Extension.Hikvision
{
    public static class Utils
    {
        public static bool IsIFrame(byte[] buf)
        {
            // The NAL type is the low five bits of byte 4, which assumes a four-byte 00 00 00 01
            // start code. Types 5 to 8 (IDR slice, SEI, SPS, PPS) count as key-frame data.
            var type = buf[4] & 0x1F;

            switch (type)
            {
                case 5:
                case 6:
                case 7:
                case 8:
                    return true;
                case 1:
                case 2:
                case 3:
                case 4:
                case 9:
                default: return false;
            }
        }

        public static bool GetH246FromPS(byte[] pBuffer, ref byte[] pH264, out bool bVideo, out bool bAudio)
        {
            var length = pBuffer == null ? 0 : pBuffer.Length;
            int pos = 0;

            if (pBuffer == null || length <= 0)
            {
                bAudio = bVideo = false;
                return false;
            }

            if (pBuffer != null && (pBuffer[0] == 0) && (pBuffer[1] == 0) && (pBuffer[2] == 1) && (pBuffer[3] == 0xE0))
            {
                bVideo = true;
                bAudio = false;

                // The payload starts after the 9-byte fixed PES header plus the optional-header
                // length stored in byte 8. For example, pBuffer[8] = 5 gives pos 14, so a 100-byte
                // packet yields 86 bytes.
                pos = 9 + pBuffer[8];
                var nH264StreamLen = length - pos;

                if (pH264 == null)
                {
                    pH264 = new byte[nH264StreamLen];
                }

                if (pH264 != null && nH264StreamLen > 0)
                {
                    // ToArray replaces pH264 with a new array, so the array allocated above is
                    // never used.
                    pH264 = pBuffer.Skip(pos).Take(nH264StreamLen).ToArray();
                }

                return true;
            }
            else if (pBuffer != null && (pBuffer[0] == 0) && (pBuffer[1] == 0) && (pBuffer[2] == 1) && (pBuffer[3] == 0xC0))
            {
                pH264 = null;
                bVideo = false;
                bAudio = true;

                // pos is still 0 here, so AudioSize equals the whole packet length. Take stops at
                // the buffer's end.
                var AudioSize = length - pos;
                pos = 9 + pBuffer[8];
                if (pH264 == null)
                {
                    pH264 = new byte[AudioSize];
                }

                if (pH264 != null && AudioSize > 0)
                {
                    pH264 = pBuffer.Skip(pos).Take(AudioSize).ToArray();
                }

                return true;
            }
            else if (pBuffer != null && (pBuffer[0] == 0) && (pBuffer[1] == 0) && (pBuffer[2] == 1) && (pBuffer[3] == 0xBA))
            {
                // A pack header is reported as video but returns false and gives no payload.
                bVideo = true;
                bAudio = false;

                pH264 = null;
                return false;
            }

            bAudio = bVideo = false;
            return false;
        }
    }
}
