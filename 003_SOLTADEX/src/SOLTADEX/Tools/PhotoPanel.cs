/*
 * User control whose designer part hosts a 244 by 214 capture panel. Callers set ImageSize and
 * CameraIndex, which are kept as given.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SOLTADEX.Tools
{
    public partial class PhotoPanel : UserControl
    {
        private App.Capture.VideoCapture videoCapture;
        private Size imageSize;
        private int cameraIndex;

        public PhotoPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty size until a caller sets it.
        /// </summary>
        public Size ImageSize
        {
            get { return this.imageSize; }
            set { this.imageSize = value; }
        }

        /// <summary>
        /// Defaults to 0. Any int is stored without a range check.
        /// </summary>
        public int CameraIndex
        {
            get { return this.cameraIndex; }
            set { this.cameraIndex = value; }
        }
    }
}
