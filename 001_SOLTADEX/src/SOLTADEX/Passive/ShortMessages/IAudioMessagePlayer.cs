/*
 * Plays an AudioMessage with an IsPlaying flag; start, finish and interruption each raise their
 * own event with the message.
 */
using ESBasic;
namespace SOLTADEX.Passive.ShortMessages
{
    public interface IAudioMessagePlayer
    {
        bool IsPlaying { get; }

        void Play(AudioMessage msg);

        void Stop();

        event CbGeneric<AudioMessage> PlayStarted;

        event CbGeneric<AudioMessage> PlayFinished;

        event CbGeneric<AudioMessage> PlayInterrupted;
    }
}
