using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using SOLTADEX.Passive;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// 声卡设备：列出麦克风与扬声器。The list position is the device index the audio layer takes.
    /// On Windows the wave devices of winmm are listed; under Mono on Linux, the ALSA PCM devices
    /// of /proc/asound/pcm.
    /// </summary>
    public static class SoundDevice
    {
        private const string AlsaPcmFile = "/proc/asound/pcm";

        /// <summary>
        /// WAVEINCAPS. waveOutGetDevCaps copies only as many bytes as it is given, so this shorter
        /// layout also serves the output devices, whose caps begin the same way.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WaveCaps
        {
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public uint dwFormats;
            public ushort wChannels;
            public ushort wReserved1;
        }

        [DllImport("winmm.dll")]
        private static extern int waveInGetNumDevs();

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int waveInGetDevCaps(IntPtr deviceID, ref WaveCaps caps, int size);

        [DllImport("winmm.dll")]
        private static extern int waveOutGetNumDevs();

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int waveOutGetDevCaps(IntPtr deviceID, ref WaveCaps caps, int size);

        public static List<MicrophoneInformation> GetMicrophones()
        {
            List<MicrophoneInformation> list = new List<MicrophoneInformation>();
            foreach (string name in GetDeviceNames(true))
            {
                list.Add(new MicrophoneInformation(list.Count, name));
            }
            return list;
        }

        public static List<SpeakerInformation> GetSpeakers()
        {
            List<SpeakerInformation> list = new List<SpeakerInformation>();
            foreach (string name in GetDeviceNames(false))
            {
                list.Add(new SpeakerInformation(list.Count, name));
            }
            return list;
        }

        /// <summary>
        /// 是否安装了声卡：有任何输入或输出设备。
        /// </summary>
        public static bool IsSoundCardInstalled()
        {
            return GetDeviceNames(true).Count > 0 || GetDeviceNames(false).Count > 0;
        }

        private static List<string> GetDeviceNames(bool capture)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return File.Exists(AlsaPcmFile) ? ReadAlsaDeviceNames(File.ReadAllLines(AlsaPcmFile), capture) : new List<string>();
            }
            List<string> names = new List<string>();
            int count = capture ? waveInGetNumDevs() : waveOutGetNumDevs();
            for (int i = 0; i < count; i++)
            {
                WaveCaps caps = new WaveCaps();
                int size = Marshal.SizeOf(typeof(WaveCaps));
                int result = capture ? waveInGetDevCaps((IntPtr)i, ref caps, size) : waveOutGetDevCaps((IntPtr)i, ref caps, size);
                // A device whose caps cannot be read keeps its place, so later indices still match.
                names.Add(result == 0 ? caps.szPname : string.Empty);
            }
            return names;
        }

        /// <summary>
        /// Reads lines of /proc/asound/pcm, such as
        /// "00-00: ALC892 Analog : ALC892 Analog : playback 1 : capture 1", and returns the name of
        /// each device that offers capture (or playback), in file order.
        /// </summary>
        internal static List<string> ReadAlsaDeviceNames(string[] lines, bool capture)
        {
            List<string> names = new List<string>();
            string direction = capture ? "capture" : "playback";
            foreach (string line in lines)
            {
                string[] fields = line.Split(new string[] { " : " }, StringSplitOptions.None);
                int colon = fields[0].IndexOf(':');
                if (colon < 0)
                {
                    continue;
                }
                for (int i = 1; i < fields.Length; i++)
                {
                    if (fields[i].Trim().StartsWith(direction + " "))
                    {
                        names.Add(fields[0].Substring(colon + 1).Trim());
                        break;
                    }
                }
            }
            return names;
        }
    }
}
