namespace SOLTADEX.Windows
{
    /// <summary>
    /// WhiteBoardConnector
    /// </summary>
    public partial class WhiteBoardConnector
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.coursewareManagePanel1 = new CoursewareManagePanel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.viewEditor1 = new ViewEditor();
            this.SuspendLayout();
            // 
            // coursewareManagePanel1
            // 
            this.coursewareManagePanel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.coursewareManagePanel1.Location = new System.Drawing.Point(1003, 0);
            this.coursewareManagePanel1.Name = "coursewareManagePanel1";
            this.coursewareManagePanel1.Size = new System.Drawing.Size(197, 573);
            this.coursewareManagePanel1.TabIndex = 2;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(1000, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 573);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // viewEditor1
            // 
            this.viewEditor1.AutoAdaptiveSizeForCoursewareBackImage = false;
            this.viewEditor1.AutoScroll = true;
            this.viewEditor1.AutoScrollMinSize = new System.Drawing.Size(600, 900);
            this.viewEditor1.BackImage = null;
            this.viewEditor1.BackImageClip = true;
            this.viewEditor1.BackImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.viewEditor1.BackImageOfCoursewareKey = null;
            this.viewEditor1.BackImageOfPageKey = null;
            this.viewEditor1.BackImagePath = null;
            this.viewEditor1.BackImageRenderingMode = System.Windows.Media.RenderMode.Default;
            this.viewEditor1.BackgroundColor = System.Drawing.SystemColors.HighlightText;
            this.viewEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.viewEditor1.DrawBackImageOfCourseware = false;
            this.viewEditor1.DrawBackImageOfPage = false;
            this.viewEditor1.Location = new System.Drawing.Point(0, 0);
            this.viewEditor1.Name = "viewEditor1";
            this.viewEditor1.Size = new System.Drawing.Size(1000, 573);
            this.viewEditor1.TabIndex = 4;
            this.viewEditor1.Version = 0;
            this.viewEditor1.VideoBackConnector = null;
            // 
            // WhiteBoardConnector
            // 
            this.Controls.Add(this.viewEditor1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.coursewareManagePanel1);
            this.Name = "WhiteBoardConnector";
            this.Size = new System.Drawing.Size(1200, 573);
            this.ResumeLayout(false);

        }

        #endregion

        private ViewEditor viewEditor1;

        private CoursewareManagePanel coursewareManagePanel1;
        private System.Windows.Forms.Splitter splitter1;
    }
}
