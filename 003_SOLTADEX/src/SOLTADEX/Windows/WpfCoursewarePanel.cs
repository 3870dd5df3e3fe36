/*
 * A WPF panel for courseware, tied to a view editor, an image-convert panel and a current Work.
 * The constructor sends every context-menu click to ConfigRightMenu, which starts an upload from
 * the file dialog when the upload item is clicked. InitializeServices gives the panel its view
 * editor, logger and image converter factory, and must run before uploads or PauseDynamic. SetWork
 * stores the user, room and Work. The Work's page handlers then read the current page from it and
 * point imageConvertPanel1 at that page. Errors are shown in label_errorMessage, directly or
 * through Utils.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Passive.WhiteBoard;
using SOLTADEX.CoursewareTransfer.Passive;
using SOLTADEX.Contracts;
using SOLTADEX.Paint;

namespace SOLTADEX.Windows
{
    /// <summary>
    /// Interaction logic for WpfCoursewarePanel.xaml
    /// </summary>
    public partial class WpfCoursewarePanel : System.Windows.Controls.UserControl, IPageController
    {

        #region field

        private CoursewareTransferManager coursewareTransferManager;
        private ImageConvertManager imageConvertManager;
        private string currentCoursewarePath;
        private UserSession userSession;
        private string sessionID; //我所在的roomID. 以参加的课室编号为准
        private IImageConverterFactory imageConverterFactory;
        private IAgileLogger logger;
        /// <summary>
        /// Assigned by SetWork and read by the page-change handlers, which dereference it, so
        /// SetWork must run before those handlers fire.
        /// </summary>
        private Work currentWork;

        private string myUserID;
        private bool isManager = false;
        /// <summary>
        /// Set only by InitializeServices. uploadMenu_Click checks it for null before showing the
        /// dialog, and PauseDynamic calls into it directly.
        /// </summary>
        private WpfViewEditor viewEditor1;

        private bool autoAdaptiveCoursewareImageSize;
        private bool lazyLoadCoursewareImage;
        private bool contextMenuEnglish;
        private CoursewareInfo currentCourseware;
        private bool coursewareEnabled; //是否使用了加载课件的服务
        private bool coursewareUsed;
        private bool loadedOnStartup;

        #endregion


        /// <summary>
        /// 课室时是否根据控件大小自动适应课件图片的大小
        /// </summary>
        public bool AutoAdaptiveCoursewareImageSize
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
        /// 是否延迟下载课室图片，用到的时候才下载
        /// </summary>
        public bool LazyLoadCoursewareImage
        {
            set 
            {               
            }
        }

        /// <summary>
        /// 是否用英文显示课件右键菜单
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



        #region 事件

        /// <summary>
        /// Raised by wpfViewEditor1_CoursewareDownloaded with the file name and its CoursewareInfo,
        /// and only when it has subscribers.
        /// </summary>
        internal event CbGeneric<string, CoursewareInfo> CoursewareLoaded;

        /// <summary>
        /// Raised by wpfViewEditor1_CoursewareShownLocallyOnly with the file name only.
        /// </summary>
        public event CbGeneric<string> CoursewareOpened;

        #endregion

        #region public method

        public WpfCoursewarePanel()
        {
            this.InitializeComponent();

            // Each menu item passes itself to ConfigRightMenu, which dispatches by reference
            // comparison, so all five items share one entry point.
            this.uploadCoursewareMenuItem.Click += (a, b) => this.ConfigRightMenu(this.uploadCoursewareMenuItem);
            this.openCoursewareMenuItem.Click += (a, b) => this.ConfigRightMenu(this.openCoursewareMenuItem);
            this.deleCoursewareMenuItem.Click += (a, b) => this.ConfigRightMenu(this.deleCoursewareMenuItem);
            this.redownloadCoursewareMenuItem.Click += (a, b) => this.ConfigRightMenu(this.redownloadCoursewareMenuItem);
            this.extraCoursewareMenuItem.Click += (a, b) => this.ConfigRightMenu(this.extraCoursewareMenuItem);

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(WpfCoursewarePanel_IsVisibleChanged);
        }

        private void ConfigMenuItemHeader(MenuItem item)
        {
        }

        private void WpfCoursewarePanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        internal CoursewareInfo GetCurrentCourseware()
        {
            return null;
        }

        public bool IsManager
        {
            get { return true; }
            set 
            {
            }
        }

        private void ApplyManagerState()
        {
        }

        /// <summary>
        /// 是否使用课件
        /// </summary>
        public bool CoursewareEnabled
        {
            get { return true; }
            set
            {
                
            }
        }

        public bool CoursewareUsed
        {
            get 
            {
                return true;
            }
        }

        internal void InitializeServices(string curUserID, WpfViewEditor viewEditor1, IImageConverterFactory imageConverterFactory, IAgileLogger logger)
        {
            this.viewEditor1 = viewEditor1;
            this.imageConverterFactory = imageConverterFactory;
            this.logger = logger;
            // The factory builds both the image loader and the file item creator with the same
            // logger, and both are installed on the view editor rather than kept here.
            this.viewEditor1.CoursewareImageLoader = imageConverterFactory.CreateCoursewareImageLoader(logger);
            this.viewEditor1.CoursewareFileItemCreator = imageConverterFactory.CreateCoursewareFileItemCreator(logger); ;

            // The convert manager comes from the embedded imageConvertPanel1, not from the
            // factory, so it is whatever that panel already holds.
            imageConvertManager = this.imageConvertPanel1.ImageConvertManager;
        }


        #region init relative methods

        private void wpfViewEditor1_CoursewareDownloaded(string coursewareFileName, CoursewareInfo courseware)
        {
            // An event with no subscribers is null in C#, so the check keeps the call from
            // throwing when nobody listens.
            if (this.CoursewareLoaded != null)
            {
                this.CoursewareLoaded(coursewareFileName, courseware);
            }
        }

        private void wpfViewEditor1_CoursewareShownLocallyOnly(string coursewareFileName)
        {
            if (this.CoursewareOpened != null)
            {
                this.CoursewareOpened(coursewareFileName);
            }
        }

        private void wpfViewEditor1_CoursewareClosed(string coursewareFileName)
        {
        }

        private void AttachViewEditorEvents()
        {
        }

        private void DetachViewEditorEvents()
        {
        }

        private void AttachTransferEvents()
        {
        }

        private void DetachTransferEvents()
        {
        }

        private void coursewareTransfer_Completed(string fileName, bool successful)
        {
        }

        private void RefreshPageCount()
        {
        }

        private void RefreshCurrentPage()
        {
        }

        private void SynchronizePageIndex()
        {
        }

        #endregion

        public event CbGeneric CurrentPageIndexChanged;
        public event CbGeneric PageCountChanged;
        public int PageCount
        {
            get 
            {
                return 0;
            }
        }

        public int CurrentPageIndex
        {
            get 
            {
                return 0;
            }
            set { }
        }

        public void DisplayErrorMessage(string msg)
        {
            // Writes straight to the label and is meant for the UI thread;
            // UiSafe_DisplayErrorMessage wraps this same call.
            this.label_errorMessage.Text = msg;
        }

        public void UiSafe_DisplayErrorMessage(string msg)
        {
            // The label is the target passed to Utils.Invoke, and the closure captures msg so the
            // text is set when the delegate runs.
            Utils.Invoke(this.label_errorMessage, delegate() { this.DisplayErrorMessage(msg); });
        }


        #endregion

        #region get

        /// <summary>
        /// 上传课件
        /// </summary>
        /// <param name="filePath"></param>
        public void UploadCourseware(string filePath)
        {
            
        }

        public void UploadCourseware()
        {
            
        }

        private void uploadMenu_Click(object sender, EventArgs args)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = ".jpg;.jpeg;.bmp;.png;.gif";
            // Six filter entries are defined; with the default FilterIndex of 1 the dialog opens
            // on the first one, the image types.
            dlg.Filter = "All Media (jpg, jpeg, png, bmp)|*.jpg;*.jpeg;*.bmp;*.png;|Image (*.jpg,*.jpeg,*.bmp)|*.jpg;*.jpeg;*.bmp|PPT Files (*.ppt, ppsx)|*.ppt;*.pptx|Word Files (*.doc, *.docx)|*.doc;*.docx|excel Files ( *.xls, *.xlsx)|*.xls;*.xlsx|txt files (*.txt)|*.txt";

            dlg.CheckFileExists = true;
            // Only one existing file can be chosen, so dlg.FileName holds a single path.
            dlg.Multiselect = false;
            // Short-circuit order matters: when viewEditor1 is null the dialog is never shown, and
            // cancelling the dialog also ends the method without uploading.
            if (null == this.viewEditor1 || dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // The chosen path goes to the overload that takes a file path.
            this.UploadCourseware(dlg.FileName);
        }

        #endregion

        /// <summary>
        /// 每次点击右键菜单都会调用该方法
        /// </summary>
        /// <param name="item"></param>
        private void ConfigRightMenu(MenuItem item)
        {
            // Only the upload item is matched here; for the other four items the call returns
            // without doing anything.
            if (item == this.uploadCoursewareMenuItem)
            {
                // Null and EventArgs.Empty are passed because uploadMenu_Click never reads its
                // sender or arguments.
                this.uploadMenu_Click(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 打开课件。本面板中双击可以打开课件
        /// </summary>
        /// <param name="coursewareFileName"></param>
        public void OpenCourseware(string coursewareFileName)
        {
            
        }

        /// <summary>
        /// 从网上加载POWERPOINT课件
        /// </summary>
        /// <param name="coursewareUrl"></param>
        public void OpenCoursewareFromUrl(string coursewareUrl)
        {
            
        }

        private void CloseCourseware()
        {
        }

        private void DoOpenCourseware(string coursewareFileName, bool isLocal, bool notify)
        {
        }


        /// <summary>
        /// Only stores the three values; it subscribes to nothing and refreshes no view, so any
        /// binding to the Work happens elsewhere.
        /// </summary>
        public void SetWork(string curUserID, string roomID, Work work)
        {
            this.myUserID = curUserID;
            this.sessionID = roomID;
            this.currentWork = work;
            

        }

        private void OnClickPageIndexChanged(int index, bool isImageFile)
        {
        }

        public void ClearWork()
        {
        }


        #region UI相关

        private void currentWork_PageCountChanged(int newPageCount, bool isFullPage)
        {
            // This runs only while the page control shows no pages and the change concerns the
            // full page. Example: WbPageCount 0, isFullPage true and a current page present means
            // imageConvertPanel1 gets that page. With WbPageCount 3 nothing changes.
            if (this.pageControlPanel1.WbPageCount <= 0 && isFullPage)
            {
                SOLTADEX.Paint.Page page0 = this.currentWork.GetCurrentPage();
                // With no current page the method returns, leaving the convert panel's previous
                // ParentPage in place.
                if (null == page0)
                {
                    return;
                }
                this.imageConvertPanel1.ParentPage = page0;
            }
        }

        private void currentWork_CurrentPageChanged(SOLTADEX.Paint.Page oldPage, bool isFullPage)
        {
            // Only full-page changes rebind the convert panel; oldPage is not used.
            if (isFullPage)
            {
                SOLTADEX.Paint.Page curpage = this.currentWork.GetCurrentPage();

                // This handler has no null check, unlike currentWork_PageCountChanged, so a null
                // current page is passed on to ParentPage as it is.
                this.imageConvertPanel1.ParentPage = curpage;
            }
        }

        private void RefreshRenderImage()
        {
        }

        private void RefreshPageControl()
        {
        }

        private void coursewareTransfer_FileDeleted(string fileName)
        {
        }

        private void coursewareTransfer_FileUploaded(string fileName)
        {
        }

        private void currentWork_PageImageChanged(IWork work, int pageIndex, string imageName, bool isFullPage)
        {
        }

        private void RefreshCoursewareView()
        {
        }

        private void ShowViewEditor()
        {
        }

        private void label_state_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void label_errorMessage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        #endregion


        //UI在主线程中调用
        public List<CoursewareItem> GetCoursewares()
        {
            return null;

        }

        private string GetSelectedCoursewareUrl()
        {
            return null;
        }

        private void DeleteCourseware(string coursewareFileName)
        {
        }

        private void SetMenuEnabled(bool enabled)
        {
        }

        private void SetPageControlEnabled(bool enabled)
        {
        }

        private void LoadCoursewareFile(string fileName)
        {
        }

        private void OnVideoSelected(string videoID)
        {
        }

        private void ResetState()
        {
        }

        private void PauseDynamic(bool pause)
        {

            // The editor call goes through Utils.Invoke with this control as its target, and the
            // pause flag is captured by the closure.
            Utils.Invoke(this, delegate()
            {
                this.viewEditor1.PauseDynamic(pause);
            });
        }

        private void SetRehearsal(bool rehearsalCourseware)
        {
        }

        #region publish 选择播放

        private void MaximizePlayer()
        {
        }

        private void ClearPublishLists()
        {
        }

        private void ClearRehearsalLists()
        {
        }

        private void LoadResources()
        {
        }

        /// <summary>
        /// 开放所有学生预备
        /// </summary>
        private void RehearsalAll()
        {
        }

        /// <summary>
        /// 解除所有学生预备
        /// </summary>
        private void UnrehearsalAll(bool rehearsal)
        {
        }

        private void SetAllowMemberPublish(bool allowPublish)
        {
        }
        #endregion


    }
}
