using System.Windows.Forms;

namespace SOLTADEX.Passive.RemoteDesktop
{
    public class DesktopPanel : UserControl
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are disposed only when called from Dispose(), not from the
            // finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
           
        }

        public DesktopPanel()
        {
            // The designer-generated setup must run in the constructor, before the control is
            // shown.
            InitializeComponent();
        }
    }
}
