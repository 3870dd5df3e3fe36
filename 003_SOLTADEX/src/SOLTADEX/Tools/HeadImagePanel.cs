/*
 * User control whose designer part fills its 244 by 214 area with a region selector; the
 * constructor only builds that layout.
 */
using System.Drawing;
using System.Windows.Forms;
using ESBasic;

namespace SOLTADEX.Tools
{
    public partial class HeadImagePanel : UserControl
    {
        private global::VideoCapture imageCapture;
        private App.Capture.VideoCapture videoCapture;
        private int outputImageLen;

        public event CbGeneric<Bitmap> HeadImageSelected;

        public HeadImagePanel()
        {
            InitializeComponent();
        }
    }
}
