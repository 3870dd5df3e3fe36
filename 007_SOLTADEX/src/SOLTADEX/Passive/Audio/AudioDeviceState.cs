using System.Runtime.InteropServices;

namespace SOLTADEX.Passive.Audio
{
    /// <summary>
    /// The devices that the native audio engine could open when it started: bit 0 the microphone, bit 1 the speaker.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct AudioDeviceState
    {
        private int flags;

        public bool IsMicrophoneValid()
        {
            return (this.flags & 1) != 0;
        }

        public bool IsSpeakerValid()
        {
            return (this.flags & 2) != 0;
        }
    }
}
