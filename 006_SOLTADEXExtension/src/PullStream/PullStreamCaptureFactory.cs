/*
 * Hands one shared pull-stream capturer to callers asking for audio or video, so both capture
 * paths read the same network stream.
 */
namespace SOLTADEX.Extension.PullStream
{
    public class PullStreamCaptureFactory : Passive.Core.IVideoCapturerFactory, Passive.Core.IAudioCapturerFactory
    {
        private PullStreamCapturer capturer;
        public PullStreamCaptureFactory(string ip, int port, string streamID)
        {
            capturer = new PullStreamCapturer(ip, port, streamID);
        }

        public PullStreamCaptureFactory(string stream)
        {
            capturer = new PullStreamCapturer(stream);
        }

        /// <summary>
        /// The device index is ignored; audio and video share one capturer and its single capturing
        /// flag.
        /// </summary>
        public Passive.Audio.IAudioCapturer CreateAudioCapturer(int deviceIndex)
        {
            return capturer;
        }

        public Passive.Core.IVideoCapturer CreateVideoCapturer(int deviceIndex)
        {
            return capturer;
        }
    }
}
