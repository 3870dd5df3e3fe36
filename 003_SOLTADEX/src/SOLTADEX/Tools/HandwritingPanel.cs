/*
 * Wraps HandWritingBoard in the usual Windows Forms designer pattern: the constructor runs the
 * base constructor and then an empty InitializeComponent, and Dispose releases the designer's
 * components container before disposing the base board.
 */
using System.ComponentModel;
using System.Windows.Forms;
using SOLTADEX.Engine.Paint.Application;

namespace SOLTADEX.Tools
{
    /// <summary>
    /// 画板组件的图形化。
    /// </summary>
    public class HandwritingPanel : HandWritingBoard
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public HandwritingPanel()
            : base()
        {
            // 该调用是 Windows 窗体设计器所必需的。
            InitializeComponent();
        }

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // When disposing is false (finalizer path), components is left alone and only the base
            // class is told to clean up.
            if (disposing)
            {
                // InitializeComponent never creates the container, so components stays null and
                // this check prevents a NullReferenceException.
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
        }

        #endregion
    }
}
