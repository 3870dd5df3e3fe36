/*
 * Groups three integer indexes, for camera, mic and speaker, each zero until set.
 */
using System.Windows.Forms;
using ESBasic.Helpers;

namespace SOLTADEX.Service4Web
{
    public class ValidDevice
    {
        public int CameraIndex { get; set; }
        public int MicIndex { get; set; }
        public int SpeakerIndex { get; set; }
    }
}
