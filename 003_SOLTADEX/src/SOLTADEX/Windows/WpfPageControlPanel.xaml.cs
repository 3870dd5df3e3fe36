/*
 * Links a WPF paging toolbar to an IPageController. Initialize stores the controller and fills the
 * status bar. It then subscribes to the controller's page-count event and watches the page-number
 * text for changes. The first, last, next and previous buttons and the Enter key each clear the
 * current page through ClearPage before asking the controller to relocate. The init and changeText
 * flags mark when CheckQueryEnable or ChangeToolTip is running, and the text-change callback reads
 * them to choose between the two.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESBasic;
using ESBasic.Loggers;

namespace SOLTADEX.Windows
{
    public partial class WpfPageControlPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Stays null until Initialize runs; every handler checks for null first, so the buttons do
        /// nothing before then.
        /// </summary>
        private IPageController pageController = null;
        /// <summary>
        /// True only while CheckQueryEnable runs; its finally block resets it.
        /// </summary>
        private bool init = false;
        /// <summary>
        /// True only while the queued ChangeToolTip body runs.
        /// </summary>
        private bool changeText = false;
        public WpfPageControlPanel()
        {
            InitializeComponent();
        }

        public void Initialize(IPageController controller)
        {
            // A second call returns here, so the first controller and its event subscription are
            // kept.
            if (this.pageController != null)
            {
                return;
            }
            this.pageController = controller;
            this.UpdateStausBar();
            
            controller.pageTotalCountChangedEvent += this.UpdatePageTotalCount; //分页信息发生变化时要更新页面显示

            // The callback sends text changes made outside CheckQueryEnable to CheckQueryEnable.
            // ChangeToolTip is reached only when the text changes while CheckQueryEnable is
            // running and changeText is false.
            System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock)).AddValueChanged(this.toolStripTextBox_pageNumber, (a, b) =>
            {
                if (!this.init)
                {
                    this.CheckQueryEnable();
                    return;
                }
                if (this.changeText)
                {
                    this.CheckQueryEnable();
                    return;
                }
                this.ChangeToolTip();
            });

            this.skinToolStrip1.IsEnabled = true;
        }

        /// <summary>
        /// The getter always returns true, and the setter ignores the value it is given.
        /// </summary>
        public bool ContextMenuEnglish
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        /// <summary>
        /// As with ContextMenuEnglish, the value is fixed at true and assignments have no effect.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        #region - UI界面按钮事件 -

        //跳到首页
        private void toolStripButton1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.pageController == null || !this.pageController.CanChangePage())
            { 
                return;
            }
            this.EmptyCurrentPageItems();
            // The four buttons pass 0, -1, 2 and 1 to ReLocatePage. The typed page number on Enter
            // goes through the same call.
            this.pageController.ReLocatePage(0);
        }

        //跳到尾页
        private void toolStripButton2_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.pageController == null || !this.pageController.CanChangePage())
            {
                return;
            } 
            this.EmptyCurrentPageItems();
            this.pageController.ReLocatePage(-1);
        }

        //下一页
        private void toolStripButton3_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.pageController == null || !this.pageController.CanChangePage())
            {
                return;
            } 
            this.EmptyCurrentPageItems();
            this.pageController.ReLocatePage(2);
        }

        //上一页
        private void toolStripButton4_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.pageController == null || !this.pageController.CanChangePage())
            {
                return;
            } 
            this.EmptyCurrentPageItems();
            this.pageController.ReLocatePage(1);
        }

       private void toolStripTextBox_pageNumber_KeyDown(object sender, KeyEventArgs e)
       {
            if (this.pageController == null || !this.pageController.CanChangePage())
            {
                return;
            }

            if (e.Key == Key.Enter)
            {
                try
                {
                    // Non-numeric or overflowing text throws here, and the empty catch swallows
                    // it. No buttons are disabled and nothing is cleared in that case.
                    int page = Convert.ToInt32(this.toolStripTextBox_pageNumber.Text);
                    // The buttons stay disabled until UpdateStausBar runs again with a positive
                    // TotalPage and PageSize.
                    this.toolStripButton1.IsEnabled = false;
                    this.toolStripButton2.IsEnabled = false;
                    this.toolStripButton3.IsEnabled = false;
                    this.toolStripButton4.IsEnabled = false;
                    this.EmptyCurrentPageItems();
                    this.pageController.ReLocatePage(page);
                }
                catch
                {
                }
            }
        }
        #endregion

        #region - 状态栏管理 -

        /// <summary>
        /// Decides whether toolStripButton1 is shown from the typed page number. Empty text,
        /// non-integer text, text past the last zero-based page, or any exception hides it.
        /// </summary>
        private void CheckQueryEnable()
        {
            //判断queryBtn的是否可见
            try
            {
                this.init = true;
                if (string.IsNullOrEmpty(this.toolStripTextBox_pageNumber.Text))
                {
                    this.toolStripButton1.Visibility = Visibility.Hidden;
                    return;
                }
                if (!Tool.IsInteger(this.toolStripTextBox_pageNumber.Text))
                {
                    this.toolStripButton1.Visibility = Visibility.Hidden;
                    return;
                }

                int number = Convert.ToInt32(this.toolStripTextBox_pageNumber.Text);
                // With TotalPage 5, the text "4" leaves the button visible, while "5" hides it.
                if (number > this.pageController.TotalPage - 1)
                {
                    this.toolStripButton1.Visibility = Visibility.Hidden;
                    return;
                }
                this.toolStripButton1.Visibility = Visibility.Visible;
            }
            catch
            {
                this.toolStripButton1.Visibility = Visibility.Hidden;
            }
            finally
            {
                this.init = false;
            }
        }

        /// <summary>
        /// Rereads every value from the controller, so it can be called again after any page or
        /// count change.
        /// </summary>
        private void UpdateStausBar()
        {
            if (this.pageController == null)
            {
                return;
            }
            // When the count or page size is zero or negative, the labels and buttons are left
            // exactly as they were.
            if (this.pageController.TotalPage <= 0 || this.pageController.PageSize <= 0)
            {
                return;
            }
            this.toolStripButton1.IsEnabled = true;
            this.toolStripButton2.IsEnabled = true;
            this.toolStripButton3.IsEnabled = true;
            this.toolStripButton4.IsEnabled = true;
            int totalCount = this.pageController.TotalPage;
            this.toolStripLabel_totalCount.Text = totalCount.ToString();
            this.toolStripTextBox_pageNumber.Text = this.pageController.CurrPageNo.ToString();
            // With a page size of one, the page-info label is blanked, but the total and
            // page-number fields are still written.
            if (this.pageController.PageSize == 1)
            {
                this.label_pageInfo.Text = "";
                return;
            }
             
            // Here totalCount is already positive. For example, TotalPage 5 and CurrPageNo 2 give
            // "共5/3页".
            string vstr = totalCount == 0 ? string.Format("ResourceManager.GetString(\"LM_1013\")/{1}",1) : string.Format("共{0}/{1}页",totalCount, this.pageController.CurrPageNo + 1);
            this.label_pageInfo.Text = vstr;
        }
        #endregion

        #region - 分页功能 -

        //显示分页信息、且改变按钮状态
        private void UpdatePageTotalCount(int totalPage)
        {
            // The totalPage argument is not used, because UpdateStausBar reads TotalPage from the
            // controller itself. The update goes through VisualHelper.RunAsyncInUI.
            VisualHelper.RunAsyncInUI(() =>
            {
                this.UpdateStausBar();
            });
        }

        //清空当前页所有Item信息
        private void EmptyCurrentPageItems()
        {
            // Retries ClearPage every 5 ms until one call returns without throwing. The calling
            // handler is blocked until then, and a call that keeps failing never ends the loop.
            while (true)
            {
                try
                {
                    this.pageController.ClearPage();
                    break;
                }
                catch
                {
                }
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// Sets toolStripButton1's tooltip from the typed value. Non-integer text clears the
        /// tooltip.
        /// </summary>
        private void ChangeToolTip()
        {
            VisualHelper.RunAsyncInUI(() =>
            {
                try
                {
                    this.changeText = true;
                    int value = 0;
                    if (!Tool.IsInteger(this.toolStripTextBox_pageNumber.Text))
                    {
                        this.toolStripButton1.ToolTip = "";
                        return;
                    }
                    value = Int32.Parse(this.toolStripTextBox_pageNumber.Text);
                    // The range is zero-based, so with TotalPage 3 the values 0 to 2 get "LM_1012"
                    // and 3 gets "LM_1011".
                    if (value >= 0 && value <= this.pageController.TotalPage - 1)
                    {
                        this.toolStripButton1.ToolTip = "LM_1012";
                    }
                    else
                    {
                        this.toolStripButton1.ToolTip = "LM_1011";
                    }
                }
                finally
                {
                    this.changeText = false;
                }
            });
        }
        #endregion
    }
}
