namespace SOLTADEX.Tools
{
    partial class PhotoPanel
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.capturePanel = new global::VideoCapture();
            this.SuspendLayout();
            // 
            // capturePanel
            // 
            this.capturePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.capturePanel.BackColor = System.Drawing.Color.White;
            this.capturePanel.Location = new System.Drawing.Point(0, 0);
            this.capturePanel.Name = "capturePanel";
            this.capturePanel.RectangleResizeBorderWidth = 2;
            this.capturePanel.ReservedRectangleRatio = null;
            this.capturePanel.Size = new System.Drawing.Size(244, 214);
            this.capturePanel.SizeRatio = null;
            this.capturePanel.TabIndex = 0;
            this.capturePanel.UnselectedDrawingWidth = 0;
            this.capturePanel.UnselectedRectIntersectBorderWidth = 3;
            // 
            // PhotoPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(39)))), ((int)(((byte)(56)))), ((int)(((byte)(71)))));
            this.Controls.Add(this.capturePanel);
            this.Name = "PhotoPanel";
            this.Size = new System.Drawing.Size(244, 214);
            this.ResumeLayout(false);

        }

        #endregion

        private global::VideoCapture capturePanel;

    }
}
