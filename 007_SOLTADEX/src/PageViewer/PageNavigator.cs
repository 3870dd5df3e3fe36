/*
 * Shows a horizontal page-navigation strip for an IPageController. Four image buttons move to the
 * first, previous, next or last page, and text blocks show the one-based current page and the page
 * count. InitializeComponent builds the tree and, outside design mode, BindPresenters resolves the
 * named children into fields. AttachController must be called after that binding: it subscribes to
 * the controller's index and count events, which queue a label refresh through MainThreadInvoker.
 * Every navigation step goes through GoToPage, which clamps the requested index before assigning
 * it to the controller.
 */
namespace PageViewer
{
    using App.Localization;
    using CPF;
    using CPF.Controls;
    using CPF.Input;
    using Extensions;
    using MainThreadLaunchers;
    using SOLTADEX.Linux.WhiteBoard;
    using System;

    /// <summary>
    /// Children are found again by name after creation, so each Name given in InitializeComponent
    /// must match the resource id looked up in BindPresenters.
    /// </summary>
    [CPF.Design.DesignerLoadStyle("res://SOLTADEX.Linux/Stylesheet1.css")]
    internal class PageNavigator : Control
    {
        /// <summary>
        /// Stays null until AttachController runs, and every navigation and refresh method
        /// dereferences it.
        /// </summary>
        private IPageController pageController;
        private StackPanel stackletControlPanel;
        private Button btnFull;
        private Button btnExpand;
        private Button btnContract;
        private Button btnSide;
        private TextBlock lblTotal;
        private TextBlock lblPage;
        private TextBlock lblTotalPage;
        private TextBlock lblModel;
        /// <summary>
        /// Kept in a field so AttachController can reapply it through the setter once the labels
        /// and controller exist.
        /// </summary>
        private bool useCompactLabels;
        private bool pageInfoVisible;

        protected override void InitializeComponent()
        {
            this.MarginRight = 0;
            this.Size = SizeField.Fill;
            base.Background = CPF.Drawing.Color.White;
            this.Children.Add(new StackPanel
            {
                Name = ResourceStringLoader.LoadResourceString(7712),
                PresenterFor = this,
                MarginRight = 0,
                Orientation = Orientation.Horizontal,
                Children =
                {
                    new Button
                    {
                        Name = ResourceStringLoader.LoadResourceString(7744),
                        PresenterFor = this,
                        Classes = ResourceStringLoader.LoadResourceString(6330),
                        Margin = ResourceStringLoader.LoadResourceString(5132),
                        Content = new Picture
                        {
                            Stretch = Stretch.UniformToFill,
                            Source = ResourceStringLoader.LoadResourceString(7780)
                        },
                        Commands =
                        {
                            {
                                ResourceStringLoader.LoadResourceString(4468),
                                new Action<CpfObject, object>(this.btnFull_Click)
                            }
                        }
                    },
                    new Button
                    {
                        Name = ResourceStringLoader.LoadResourceString(7862),
                        PresenterFor = this,
                        Classes = ResourceStringLoader.LoadResourceString(6330),
                        Margin = ResourceStringLoader.LoadResourceString(5132),
                        Content = new Picture
                        {
                            Stretch = Stretch.UniformToFill,
                            Source = ResourceStringLoader.LoadResourceString(7898)
                        },
                        Commands =
                        {
                            {
                                ResourceStringLoader.LoadResourceString(4468),
                                new Action<CpfObject, object>(this.btnExpand_Click)
                            }
                        }
                    },
                    new TextBlock
                    {
                        VerticalAlignment = VerticalAlignment.Center,
                        Name = ResourceStringLoader.LoadResourceString(7996),
                        PresenterFor = this,
                        Margin = ResourceStringLoader.LoadResourceString(8040)
                    },
                    new TextBlock
                    {
                        VerticalAlignment = VerticalAlignment.Center,
                        Name = ResourceStringLoader.LoadResourceString(8062),
                        PresenterFor = this,
                        Margin = ResourceStringLoader.LoadResourceString(8120)
                    },
                    new TextBlock
                    {
                        VerticalAlignment = VerticalAlignment.Center,
                        Name = ResourceStringLoader.LoadResourceString(8138),
                        PresenterFor = this,
                        Margin = ResourceStringLoader.LoadResourceString(8192)
                    },
                    new TextBlock
                    {
                        VerticalAlignment = VerticalAlignment.Center,
                        Name = ResourceStringLoader.LoadResourceString(8212),
                        PresenterFor = this,
                        Margin = ResourceStringLoader.LoadResourceString(8244),
                        Visibility = Visibility.Collapsed
                    },
                    new Button
                    {
                        Name = ResourceStringLoader.LoadResourceString(8264),
                        PresenterFor = this,
                        Classes = ResourceStringLoader.LoadResourceString(6330),
                        Margin = ResourceStringLoader.LoadResourceString(5132),
                        Content = new Picture
                        {
                            Stretch = Stretch.UniformToFill,
                            Source = ResourceStringLoader.LoadResourceString(8300)
                        },
                        Commands =
                        {
                            {
                                ResourceStringLoader.LoadResourceString(4468),
                                new Action<CpfObject, object>(this.btnContract_Click)
                            }
                        }
                    },
                    new Button
                    {
                        Name = ResourceStringLoader.LoadResourceString(8390),
                        PresenterFor = this,
                        Classes = ResourceStringLoader.LoadResourceString(6330),
                        Margin = ResourceStringLoader.LoadResourceString(5132),
                        Content = new Picture
                        {
                            Stretch = Stretch.UniformToFill,
                            Source = ResourceStringLoader.LoadResourceString(8426)
                        },
                        Commands =
                        {
                            {
                                ResourceStringLoader.LoadResourceString(4468),
                                new Action<CpfObject, object>(this.btnSide_Click)
                            }
                        }
                    }
                }
            });

            if (!this.DesignMode)
            {
                this.BindPresenters();
            }
        }

        /// <summary>
        /// Fills the fields from the names set in InitializeComponent. In design mode this is
        /// skipped, so every field stays null and the properties below would throw on first use.
        /// </summary>
        public void BindPresenters()
        {
            this.stackletControlPanel = base.FindPresenterByName<StackPanel>(ResourceStringLoader.LoadResourceString(7712));
            this.btnFull = base.FindPresenterByName<Button>(ResourceStringLoader.LoadResourceString(7744));
            this.btnExpand = base.FindPresenterByName<Button>(ResourceStringLoader.LoadResourceString(7862));
            this.btnContract = base.FindPresenterByName<Button>(ResourceStringLoader.LoadResourceString(8264));
            this.btnSide = base.FindPresenterByName<Button>(ResourceStringLoader.LoadResourceString(8390));
            this.lblTotal = base.FindPresenterByName<TextBlock>(ResourceStringLoader.LoadResourceString(7996));
            this.lblPage = base.FindPresenterByName<TextBlock>(ResourceStringLoader.LoadResourceString(8062));
            this.lblTotalPage = base.FindPresenterByName<TextBlock>(ResourceStringLoader.LoadResourceString(8138));
            this.lblModel = base.FindPresenterByName<TextBlock>(ResourceStringLoader.LoadResourceString(8212));
        }

        public bool UseCompactLabels
        {
            get
            {
                return this.useCompactLabels;
            }
            // Only lblTotal and the tooltips change here. lblModel picks up the new flag on the
            // next DoUpdateCurrentPageIndexAndPageCount, not immediately.
            set
            {
                this.useCompactLabels = value;
                if (this.useCompactLabels)
                {
                    this.lblTotal.Text = ResourceStringLoader.LoadResourceString(8508);
                    this.btnFull.ToolTip = ResourceStringLoader.LoadResourceString(8528);
                    this.btnExpand.ToolTip = ResourceStringLoader.LoadResourceString(8552);
                    this.btnContract.ToolTip = ResourceStringLoader.LoadResourceString(8582);
                    this.btnSide.ToolTip = ResourceStringLoader.LoadResourceString(8604);
                }
                else
                {
                    this.lblTotal.Text = ResourceStringLoader.LoadResourceString(8626);
                    this.btnFull.ToolTip = ResourceStringLoader.LoadResourceString(8636);
                    this.btnExpand.ToolTip = ResourceStringLoader.LoadResourceString(8644);
                    this.btnContract.ToolTip = ResourceStringLoader.LoadResourceString(8654);
                    this.btnSide.ToolTip = ResourceStringLoader.LoadResourceString(8664);
                }
            }
        }

        public bool PageInfoVisible
        {
            get
            {
                return this.pageInfoVisible;
            }
            set
            {
                this.pageInfoVisible = value;
                // lblModel and the stack panel are switched in opposite directions: true shows
                // lblModel and collapses the panel, and false does the reverse.
                this.lblModel.Visibility = ControlExtensions.ToVisibility(value);
                this.stackletControlPanel.Visibility = ControlExtensions.ToVisibility(!value);
            }
        }

        public void AttachController(IPageController pageController)
        {
            this.pageController = pageController;
            this.pageController.CurrentPageIndexChanged += new ESBasic.CbGeneric(this.OnCurrentPageIndexChanged);
            this.pageController.PageCountChanged += new ESBasic.CbGeneric(this.OnPageCountChanged);
            // The refresh runs before UseCompactLabels is reapplied, so lblModel is formatted with
            // the flag as stored in the field. lblTotal and the tooltips get their text only when
            // the setter runs here or later.
            this.UpdateCurrentPageIndexAndPageCount();
            this.UseCompactLabels = this.useCompactLabels;
        }

        private void UpdateCurrentPageIndexAndPageCount()
        {
            // The label writes are handed to MainThreadInvoker rather than done directly on the
            // calling thread.
            MainThreadInvoker.RunAction(new ESBasic.CbGeneric(this.DoUpdateCurrentPageIndexAndPageCount));
        }

        private void DoUpdateCurrentPageIndexAndPageCount()
        {
            // The controller index is zero-based while the labels are one-based. For example,
            // index 2 with 10 pages shows "3" in lblPage and passes 3 and 10 to lblModel's format.
            this.lblTotalPage.Text = string.Format(ResourceStringLoader.LoadResourceString(8672), this.pageController.PageCount);
            this.lblPage.Text = (this.pageController.CurrentPageIndex + 1).ToString();
            this.lblModel.Text = string.Format(
                ResourceStringLoader.LoadResourceString(8686),
                this.useCompactLabels ? ResourceStringLoader.LoadResourceString(8720) : ResourceStringLoader.LoadResourceString(8712),
                this.pageController.CurrentPageIndex + 1,
                this.pageController.PageCount);
        }

        private void OnPageCountChanged()
        {
            this.UpdateCurrentPageIndexAndPageCount();
        }

        private void OnCurrentPageIndexChanged()
        {
            this.UpdateCurrentPageIndexAndPageCount();
        }

        private void GoToFirstPage()
        {
            this.GoToPage(0);
        }

        /// <summary>
        /// Neither neighbour step checks bounds itself. Previous from index 0 asks for -1, and next
        /// from the last page asks for PageCount; GoToPage clamps both.
        /// </summary>
        private void GoToPreviousPage()
        {
            this.GoToPage(this.pageController.CurrentPageIndex - 1);
        }

        private void GoToNextPage()
        {
            this.GoToPage(this.pageController.CurrentPageIndex + 1);
        }

        private void GoToLastPage()
        {
            this.GoToPage(this.pageController.PageCount - 1);
        }

        private void PageNumber_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Keys.Enter)
            {
                try
                {
                    int pageNumber = 1;
                    // On a parse failure TryParse sets pageNumber to 0, so GoToPage receives -1
                    // and clamps it to the first page.
                    int.TryParse(this.lblPage.Text, out pageNumber);
                    this.GoToPage(pageNumber - 1);
                }
                catch (Exception ex)
                {
                    // Errors from the navigation are shown in a message box instead of leaving the
                    // key handler.
                    MessageBox.Show(ex.Message, null, null);
                }
            }
        }

        private void GoToPage(int pageIndex)
        {
            if (pageIndex != int.MaxValue)
            {
                // Clamps into 0..PageCount-1. With 5 pages, 7 becomes 4 and -1 becomes 0. With
                // zero pages the upper clamp gives -1 and the lower clamp then raises it to 0.
                if (pageIndex + 1 > this.pageController.PageCount)
                {
                    pageIndex = this.pageController.PageCount - 1;
                }

                if (pageIndex < 0)
                {
                    pageIndex = 0;
                }

                // Asking for the current page only rewrites lblPage with the clamped number,
                // replacing whatever text was there, and skips the controller assignment.
                if (this.pageController.CurrentPageIndex == pageIndex)
                {
                    this.lblPage.Text = (pageIndex + 1).ToString();
                    return;
                }
            }

            // The wait cursor is set around the controller assignment and restored to an arrow
            // right after the refresh is queued.
            base.Cursor = Cursors.Wait;
            this.pageController.CurrentPageIndex = pageIndex;
            this.UpdateCurrentPageIndexAndPageCount();
            base.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Click handlers wired in InitializeComponent: btnFull goes to the first page, btnExpand
        /// to the previous, btnContract to the next and btnSide to the last.
        /// </summary>
        private void btnFull_Click(CpfObject sender, object e)
        {
            this.GoToFirstPage();
        }

        private void btnExpand_Click(CpfObject sender, object e)
        {
            this.GoToPreviousPage();
        }

        private void btnContract_Click(CpfObject sender, object e)
        {
            this.GoToNextPage();
        }

        /// <summary>
        /// The last index is PageCount - 1, which GoToPage raises to 0 when there are no pages.
        /// </summary>
        private void btnSide_Click(CpfObject sender, object e)
        {
            this.GoToLastPage();
        }
    }
}
