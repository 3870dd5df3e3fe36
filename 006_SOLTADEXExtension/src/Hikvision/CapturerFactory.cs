/*
 * Hands one shared Hikvision network-camera capturer to the pipeline as both its video source and
 * its audio source. The constructor builds that capturer from the camera's address and login.
 * Stream and audio codec choices are written straight onto the shared capturer.
 */
using SOLTADEX.Passive.Core;
using SOLTADEX.Passive;

namespace SOLTADEX.Extension.Hikvision
{
    public class CapturerFactory : IVideoCapturerFactory, IAudioCapturerFactory
    {
        /// <summary>
        /// The one capturer instance behind both factory roles.
        /// </summary>
        private WebCameraCapturer webCameraCapturer = null;

        public CapturerFactory(string cameraIP, ushort cameraPort, string userName, string password)
        {
            webCameraCapturer = new WebCameraCapturer(cameraIP, cameraPort, userName, password);
        }

        public void SetStreamType(bool isMainStream)
        {
            if (webCameraCapturer == null)
                return;
            webCameraCapturer.MainStream = isMainStream;
        }

        public void SetAudioCodecType(AudioCodecType audioCodecType)
        {
            if (webCameraCapturer == null)
                return;
            webCameraCapturer.AudioCodecType = audioCodecType;
        }

        /// <summary>
        /// deviceIndex is ignored. Every call returns the instance built in the constructor, so
        /// video and audio read from one capturer.
        /// </summary>
        public SOLTADEX.Passive.Core.IVideoCapturer CreateVideoCapturer(int deviceIndex)
        {
            return webCameraCapturer;
        }

        public SOLTADEX.Passive.Audio.IAudioCapturer CreateAudioCapturer(int deviceIndex)
        {
            return webCameraCapturer;
        }
    }
}
