/*
 * Holds one speaker's audio and level, sorts loudest first, and converts to UserDecibel.
 */
namespace Audio.Samples;

using SOLTADEX.Passive.Audio;
using System;

class UserAudioSample: IComparable<UserAudioSample>
{
    public string SpeakerId;
    public byte[] AudioData;
    public int Level;
    /// <summary>
    /// Level 80 against 50 gives -30, so the 80 sample sorts first.
    /// </summary>
    public int CompareTo(UserAudioSample other)
    {
        return (this.Level - other.Level) * -1;
    }

    public UserDecibel ToUserDecibel()
    {
        return new UserDecibel
        {
            Decibel = this.Level,
            UserID = this.SpeakerId
        };
    }
}
