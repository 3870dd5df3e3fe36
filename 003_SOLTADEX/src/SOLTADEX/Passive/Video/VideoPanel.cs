/*
 * A user control whose constructor only runs the designer-generated setup.
 */
using System.Windows.Forms;

namespace SOLTADEX.Passive.Video
{
    public partial class VideoPanel : UserControl
    {
        public VideoPanel()
        {
            InitializeComponent();
        }
    }
}
