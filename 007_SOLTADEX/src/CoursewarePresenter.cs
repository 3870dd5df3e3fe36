/*
 * Shows a chosen courseware file as the background images of the pages of a shared whiteboard
 * Work, and manages the uploaded-file list through the canvas context menu. Initialize wires the
 * canvas, menu items and the two managers, and Attach then binds a Work and subscribes to its page
 * and tag events. Tag 0 of the Work holds the serialized Coursewares list and tag 1 holds a
 * CurrentCoursewareFileInfo with the shown file name or URL plus a manager user ID. A change to
 * tag 1 leads to ShowCurrentCourseware, which downloads a missing file, converts a non-image file
 * into a folder of images, builds a LazyImageCache and assigns page backgrounds. Download and
 * conversion completions call back into ShowCurrentCourseware, and every UI change goes through a
 * wrapper that hands a Do* method to MainThreadInvoker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CPF;
using CPF.Controls;
using CPF.Drawing;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Contracts;
using SOLTADEX.CoursewareTransfer.Passive;
using SOLTADEX.Passive;
using SOLTADEX.Passive.WhiteBoard;
using SOLTADEX.Engine.WhiteBoard;
using App.Canvas;
using App.Localization;
using CoursewareTransferPresentation;
using Dialogs;
using Extensions;
using ImageCaching;
using MainThreadLaunchers;
using Overlay;
using PageViewer;

/// <summary>
/// Implements IPageController so the PageNavigator built in InitializeComponent can read and set
/// PageCount and CurrentPageIndex through AttachController(this).
/// </summary>
[CPF.Design.DesignerLoadStyle("res://SOLTADEX.Linux/Stylesheet1.css")]
internal class CoursewarePresenter : Control, SOLTADEX.Linux.WhiteBoard.IPageController
{
    /// <summary>
    /// Raised after the Work's current page changes, whether or not a courseware image cache
    /// exists.
    /// </summary>
    public event CbGeneric CurrentPageIndexChanged;
    /// <summary>
    /// Raised from DoNotifyPageCountChanged after the navigator visibility is updated for the new
    /// count.
    /// </summary>
    public event CbGeneric PageCountChanged;

    /// <summary>
    /// The page navigator filling the grid; its PageInfoVisible and UseCompactLabels are driven
    /// from this class.
    /// </summary>
    PageNavigator m_background;
    TextBlock m_statusIcon;
    /// <summary>
    /// Red label used by DisplayError for error text; DoResetIndicators hides it and clears its
    /// text.
    /// </summary>
    TextBlock m_finshedLabel;
    ProgressOverlay m_progressOverlay;
    CoursewareTransferView m_transferView;

    /// <summary>
    /// Runs uploads and downloads; it is cancelled before each new download so only one download is
    /// started at a time.
    /// </summary>
    CoursewareTransferManager m_transferManager;
    /// <summary>
    /// Converts non-image courseware into a folder of page images and reports through
    /// ConvertCompleted.
    /// </summary>
    ImageConvertManager m_imageConvertManager;
    string m_launcherPath;
    /// <summary>
    /// Page images of the shown courseware; null when nothing is shown, and disposed and replaced
    /// on each ShowCurrentCourseware.
    /// </summary>
    LazyImageCache m_imageCache;
    /// <summary>
    /// User ID written into tag 1 as the manager, and compared with the tag's manager when a
    /// courseware is closed.
    /// </summary>
    string m_mangerID;
    IImageConverterFactory m_imgFactory;
    IAgileLogger m_logger;
    SOLTADEX.Paint.Work m_work;
    string m_groupID;
    /// <summary>
    /// False after Attach and true after the first tag 1 change; only when true does
    /// ShowCurrentCourseware rebuild the Work's pages.
    /// </summary>
    bool m_refreshed = false;
    /// <summary>
    /// Bare file name of the upload in progress, kept out of the tag 0 cleanup until
    /// OnSynchronizeCompleted clears it.
    /// </summary>
    string m_uploadingFile;

    CanvasEditorPage m_canvas;
    MenuItem m_uploadMenuItem;
    MenuItem m_coursewareMenuItem;
    MenuItem m_deleteMenuItem;
    MenuItem m_closeMenuItem;
    MenuItem m_noneMenuItem;

    /// <summary>
    /// When true, the Work boundary follows the current background image plus a 20 pixel margin.
    /// </summary>
    bool m_fitBoundary;
    /// <summary>
    /// When true, only the current page holds a background image and others are released on page
    /// change.
    /// </summary>
    bool m_lazyLoading;
    bool m_isEnglish;
    ConnectionStatus m_status;
    bool m_editorVisible;
    bool m_manageEnabled;
    bool m_initialized;

    /// <summary>
    /// The managers exist from construction so Initialize can subscribe to their completion events.
    /// </summary>
    public CoursewarePresenter()
    {
        m_transferManager = new CoursewareTransferManager();
        m_imageConvertManager = new ImageConvertManager();
    }

    /// <summary>
    /// Builds a bordered grid with the page navigator and a horizontal strip of status text, error
    /// label, progress overlay and transfer view, the last three collapsed until used. The Name
    /// strings are looked up again in FindPresenters, so a rename has to change both places.
    /// </summary>
    protected override void InitializeComponent()
    {
        this.Size = SizeField.Fill;
        this.Background = Color.White;
        this.Children.Add(new Border()
        {
            Size = SizeField.Fill,
            BorderFill = (ViewFill)Color.LightGray,
            BorderThickness = 5,
            Child = new Grid()
            {
                Size = SizeField.Fill,
                Children =
                {
                    new PageNavigator()
                    {
                        Size = SizeField.Fill,
                        Name = "SnS35r7MVA",
                        PresenterFor = this,
                        MarginRight = 0,
                    },
                    new StackPanel()
                    {
                        Orientation = Orientation.Horizontal,
                        MarginLeft = 0,
                        Children =
                        {
                            new TextBlock()
                            {
                                Name= "xigs0154HE",
                                PresenterFor = this,
                            },
                            new TextBlock()
                            {
                                Name= "deys28hRMi",
                                PresenterFor = this,
                                Visibility = Visibility.Collapsed,
                                Foreground = Color.Red,
                                Margin = 4,
                            },
                            new ProgressOverlay()
                            {
                                Name= "vqas6PP8lT",
                                Height = 20,
                                PresenterFor = this,
                                Visibility = Visibility.Collapsed,
                                Margin= 4
                            },
                            new CoursewareTransferView()
                            {
                                Name= "Qilstp8w54",
                                Height = 20,
                                PresenterFor = this,
                                Visibility = Visibility.Collapsed,
                                Margin= 4
                            },
                        }
                    },
                },
            }
        });
        if (DesignMode)
        {
            return;
        }
        FindPresenters();
    }

    /// <summary>
    /// Fills the control fields from the tree built in InitializeComponent; it is skipped in design
    /// mode, leaving them null there.
    /// </summary>
    private void FindPresenters()
    {
        m_background = FindPresenterByName<PageNavigator>("SnS35r7MVA");
        m_statusIcon = FindPresenterByName<TextBlock>("xigs0154HE");
        m_finshedLabel = FindPresenterByName<TextBlock>("deys28hRMi");
        m_progressOverlay = FindPresenterByName<ProgressOverlay>("vqas6PP8lT");
        m_transferView = FindPresenterByName<CoursewareTransferView>("Qilstp8w54");
    }

    /// <summary>
    /// Raised by SetStatus with the file name and the new status, after the page info update has
    /// been queued.
    /// </summary>
    internal event CbGeneric<string, ConnectionStatus> StatusChanged;

    /// <summary>
    /// 执行触发状态消息的委托
    /// </summary>
    public event CbGeneric<string> ImplementStatusEvent;

    /// <summary>
    /// Example: with this set, an 800x600 background image gives a Work boundary of 0,0,820,620.
    /// </summary>
    public bool FitBoundaryToImage
    {
        get { return m_fitBoundary; }
        set { m_fitBoundary = value; }
    }

    /// <summary>
    /// 控件加载完后使用
    /// </summary>
    protected override void OnInitialized()
    {
        // Needs m_background, which FindPresenters filled during InitializeComponent.
        base.OnInitialized();
        //将控件添加到控制器中
        m_background.AttachController(this);
    }

    private void OnCoursewareMenuItemSelected(MenuItem sender)
    {
        SelectCourseware(sender);
    }

    /// <summary>
    /// Parent window passed to the file picker in SelectAndUploadFile.
    /// </summary>
    public Window OwnerWindow { get; set; }

    /// <summary>
    /// Write-only; read when a LazyImageCache is built and on page changes, so it takes effect for
    /// the next courseware shown.
    /// </summary>
    public bool LazyLoading
    {
        set { m_lazyLoading = value; }
    }

    public bool IsEnglish
    {
        get { return m_isEnglish; }
        // Before Initialize the menu items are null and only the flag and navigator labels change;
        // Initialize re-runs this setter to apply the menu headers.
        set
        {
            m_isEnglish = value;
            m_background.UseCompactLabels = value;
            if (m_uploadMenuItem == null)
            {
                return;
            }
            if (m_isEnglish)
            {
                m_uploadMenuItem.Header = ResourceStringLoader.LoadResourceString(5240);
                m_coursewareMenuItem.Header = ResourceStringLoader.LoadResourceString(5278);
                m_deleteMenuItem.Header = ResourceStringLoader.LoadResourceString(5312);
                m_closeMenuItem.Header = ResourceStringLoader.LoadResourceString(5350);
            }
            else
            {
                m_uploadMenuItem.Header = ResourceStringLoader.LoadResourceString(5412);
                m_coursewareMenuItem.Header = ResourceStringLoader.LoadResourceString(5424);
                m_deleteMenuItem.Header = ResourceStringLoader.LoadResourceString(5436);
                m_closeMenuItem.Header = ResourceStringLoader.LoadResourceString(5448);
            }
        }
    }

    internal ConnectionStatus Status
    {
        get { return m_status; }
    }

    /// <summary>
    /// The status is stored before UpdatePageInfo because DoUpdatePageInfo reads m_status to decide
    /// the page info visibility.
    /// </summary>
    private void SetStatus(string fileName, ConnectionStatus status)
    {
        m_status = status;
        UpdatePageInfo(fileName);
        if (this.StatusChanged != null)
        {
            this.StatusChanged(fileName, status);
        }
    }

    private void UpdatePageInfo(string fileName)
    {
        MainThreadInvoker.RunWithValue<string>(new CbGeneric<string>(DoUpdatePageInfo), fileName);
    }

    /// <summary>
    /// Page info stays visible in every status except ShowInLocal, where it is shown only while the
    /// editor is hidden.
    /// </summary>
    private void DoUpdatePageInfo(string fileName)
    {
        if (m_status != ConnectionStatus.ShowInLocal)
        {
            m_background.PageInfoVisible = true;
            return;
        }
        m_background.PageInfoVisible = !m_editorVisible;
    }

    public bool EditorVisible
    {
        get { return m_editorVisible; }
        set
        {
            m_editorVisible = value;
            UpdateMenuState();
        }
    }

    /// <summary>
    /// Returns before Initialize because m_canvas is null then. The loop counts only MenuItem
    /// entries and stops after four, so the first four menu items are visible just when the editor
    /// is visible and management is enabled; non-MenuItem entries are skipped without counting. The
    /// file menu state then follows whether tag 1 names a file.
    /// </summary>
    private void UpdateMenuState()
    {
        if (m_canvas == null)
        {
            return;
        }
        m_background.PageInfoVisible = !m_editorVisible;
        int count = 0;
        foreach (object item in ((ItemsControl<MenuItem>)m_canvas.GetContextMenu()).Items)
        {
            if (count > 3)
            {
                break;
            }
            MenuItem menuItem = item as MenuItem;
            if (menuItem == null)
            {
                continue;
            }
            menuItem.Visibility = ControlExtensions.ToVisibility(m_editorVisible && m_manageEnabled);
            count++;
        }
        m_canvas.IsExpanded = m_editorVisible;

        bool hasFile = false;
        if (m_work != null)
        {
            CurrentCoursewareFileInfo fileInfo = new CurrentCoursewareFileInfo(m_work.GetTag(1));
            hasFile = fileInfo.FileNameOrUrl != null;
        }
        UpdateFileMenu(hasFile);
    }

    public bool ManageEnabled
    {
        get { return m_manageEnabled; }
        set
        {
            m_manageEnabled = value;
            UpdateMenuState();
        }
    }

    /// <summary>
    /// Checks only that tag 1 is set, not whether it names a file, unlike UpdateMenuState which
    /// parses the tag.
    /// </summary>
    public bool HasCourseware
    {
        get
        {
            if (m_work == null)
            {
                return false;
            }
            return m_work.GetTag(1) != null;
        }
    }

    /// <summary>
    /// Runs once; a second call returns at once because of m_initialized. A null converter factory
    /// is replaced by EmptyImageConverterFactory, so m_imgFactory is never null afterwards. It must
    /// run before Attach, since Attach and the tag handlers use the canvas, menu items and managers
    /// set up here.
    /// </summary>
    internal void Initialize(string fileDir, CanvasEditorPage canvas, IImageConverterFactory converterFactory, IAgileLogger logger)
    {
        if (m_initialized)
        {
            return;
        }
        m_launcherPath = fileDir;
        m_canvas = canvas;
        m_imgFactory = converterFactory ?? new EmptyImageConverterFactory();
        m_logger = logger;

        // Canvas callbacks: AddHandler adds a page, AddWatcher removes the current page,
        // AddObserver starts an upload; the subscriber and listener handlers do nothing.
        m_canvas.AddHandler(new CbGeneric(AddPage));
        m_canvas.AddWatcher(new CbGeneric(RemoveCurrentPage));
        m_canvas.AddObserver(new CbGeneric(OnUploadRequested));
        m_canvas.AddSubscriber(new CbGeneric(OnCanvasNotification));
        m_canvas.AddListener(new CbGeneric(OnCanvasRequest));
        m_canvas.Toggled += new CbGeneric(OnCanvasToggled);

        // Labels 15 to 18 of the canvas serve as the upload, courseware, delete and close menu
        // items that IsEnglish relabels.
        m_uploadMenuItem = m_canvas.Label15;
        m_coursewareMenuItem = m_canvas.Label16;
        m_deleteMenuItem = m_canvas.Label17;
        m_closeMenuItem = m_canvas.Label18;

        m_canvas.Label15.Visibility = Visibility.Visible;
        m_canvas.Label16.Visibility = Visibility.Visible;
        m_canvas.Label17.Visibility = Visibility.Visible;
        // Close stays hidden until DoUpdateFileMenu finds a current file.
        m_closeMenuItem.Visibility = Visibility.Collapsed;

        m_transferManager.BeforInitialize();
        m_transferManager.SynchronizeCompleted += new CbGeneric<string, bool, bool>(OnSynchronizeCompleted);
        m_imageConvertManager.Initialzie(m_progressOverlay, m_imgFactory, m_logger);
        // A finished conversion comes back through OnTransferCompleted, which redisplays or marks
        // an upload.
        m_imageConvertManager.ConvertCompleted += new CbGeneric<string, bool>(OnTransferCompleted);

        // Re-runs both setters now that the canvas and menu items exist, so values set earlier
        // reach the menu.
        EditorVisible = m_editorVisible;
        IsEnglish = m_isEnglish;
        m_initialized = true;
    }

    private void OnCanvasToggled()
    {
        RefreshCurrentCourseware();
    }

    private void OnCanvasNotification()
    {
    }

    private void OnCanvasRequest()
    {
    }

    private void OnUploadRequested()
    {
        RequestUpload();
    }

    /// <summary>
    /// When the second argument is true the courseware is shown again, now that its page images
    /// exist; otherwise the status becomes Uploaded.
    /// </summary>
    private void OnTransferCompleted(string fileName, bool downloaded)
    {
        if (downloaded)
        {
            ShowCurrentCourseware();
            return;
        }
        SetStatus(fileName, ConnectionStatus.Uploaded);
    }

    /// <summary>
    /// A Work with a single page keeps it, so removal never leaves zero pages.
    /// </summary>
    private void RemoveCurrentPage()
    {
        if (m_work == null)
        {
            return;
        }
        if (m_work.PageCount == 1)
        {
            return;
        }
        m_work.RemovePage(m_work.CurrentPage.PageID);
    }

    /// <summary>
    /// The new page is appended, so its index is PageCount - 1; with 3 pages the new one becomes
    /// index 3 and current.
    /// </summary>
    private void AddPage()
    {
        if (m_work == null)
        {
            return;
        }
        m_work.NewPage(true);
        m_work.SetCurrentPage(m_work.PageCount - 1, true);
    }

    private void RequestUpload()
    {
        SelectAndUploadFile();
    }

    /// <summary>
    /// 上传文件
    /// </summary>
    /// <param name="name">上传文件的绝对路径</param>
    public void UploadFile(string name)
    {
        try
        {
            if (m_work == null)
            {
                return;
            }
            string fileType = ESBasic.Helpers.FileHelper.GetExtendName(name);
            if (!CoursewareFileHelper.IsImage(fileType))
            {
                List<string> supportedTypes = m_imgFactory.GetSupportedFileTypes();
                if (supportedTypes == null || !supportedTypes.Contains(fileType))
                {
                    string kind = m_isEnglish ? ResourceStringLoader.LoadResourceString(5482) : ResourceStringLoader.LoadResourceString(5464);
                    MessageBox.Show(string.Format(ResourceStringLoader.LoadResourceString(5540), kind, fileType), null, null);
                    return;
                }
            }
            string localPath = GetFileStorePath() + ESBasic.Helpers.FileHelper.GetFileNameNoPath(name);
            m_uploadingFile = ESBasic.Helpers.FileHelper.GetFileNameNoPath(name);
            File.Copy(name, localPath, true);
            this.Visibility = ControlExtensions.ToVisibility(true);
            m_transferManager.StartUpload(new string[] { name });
        }
        catch (Exception exception)
        {
            string info = string.Format(ResourceStringLoader.LoadResourceString(5558), GetFileStorePath(), name);
            m_logger.Log(exception, ResourceStringLoader.LoadResourceString(5630) + info, ErrorLevel.Standard);
            MessageBox.Show(exception.Message, null, null);
        }
    }

    /// <summary>
    /// Filters come from the factory's supported types, or none when it returns null. Only the
    /// first picked file is uploaded; ConfigureAwait(true) resumes on the calling context before
    /// UploadFile shows any message box.
    /// </summary>
    public async void SelectAndUploadFile()
    {
        string fileName = null;
        List<string> supportedTypes = m_imgFactory.GetSupportedFileTypes();
        string title = m_isEnglish ? ResourceStringLoader.LoadResourceString(57568) : ResourceStringLoader.LoadResourceString(57546);
        string[] filters = new string[0];
        if (supportedTypes != null)
        {
            filters = new string[supportedTypes.Count];
            int index = 0;
            foreach (string type in supportedTypes)
            {
                filters[index] = type;
                index++;
            }
        }
        string[] files = await FileDialogs.PickFiles(OwnerWindow, title, filters).ConfigureAwait(true);
        if (files.Length < 1)
        {
            return;
        }
        fileName = files[0];
        if (fileName == null)
        {
            return;
        }
        UploadFile(fileName);
    }

    /// <summary>
    /// The file shown in tag 1 cannot be deleted and only gets a message. After a non-null
    /// confirmation result the local copy and its converted folder are removed, then tag 0 is
    /// rewritten without every entry of that name, duplicates included. Without tag 0 only the
    /// local files are removed. Exceptions are logged and shown.
    /// </summary>
    public async void DeleteCourseware(string fileName)
    {
        try
        {
            if (m_work == null)
            {
                return;
            }
            CurrentCoursewareFileInfo current = new CurrentCoursewareFileInfo(m_work.GetTag(1));
            if (current.FileNameOrUrl == fileName)
            {
                string inUse = m_isEnglish ? ResourceStringLoader.LoadResourceString(56970) : ResourceStringLoader.LoadResourceString(56940);
                MessageBox.Show(inUse, null, null);
                return;
            }

            string question = m_isEnglish
                ? string.Format(ResourceStringLoader.LoadResourceString(57066), fileName)
                : string.Format(ResourceStringLoader.LoadResourceString(57030), fileName);
            object result = await MessageBox.Show(question, null, null).ConfigureAwait(true);
            if (result == null)
            {
                return;
            }

            DeleteLocalFile(fileName);
            string tag = m_work.GetTag(0);
            if (tag == null)
            {
                return;
            }
            // Rebuilds the list instead of removing in place; for example items a, b, a with
            // fileName a leave only b.
            Coursewares cs = Coursewares.Deserialize(tag);
            List<CoursewareItem> list = new List<CoursewareItem>();
            for (int i = 0; i < cs.Items.Count; i++)
            {
                if (cs.Items[i].FileName != fileName)
                {
                    list.Add(cs.Items[i]);
                }
            }
            Coursewares remaining = new Coursewares(list);
            m_work.SetTag(0, remaining.Serialize());

            string done = m_isEnglish
                ? string.Format(ResourceStringLoader.LoadResourceString(25558), fileName)
                : string.Format(ResourceStringLoader.LoadResourceString(25530), fileName);
            MessageBox.Show(done, null, null);
        }
        catch (Exception exception)
        {
            m_logger.Log(exception, ResourceStringLoader.LoadResourceString(25616), ErrorLevel.Standard);
            MessageBox.Show(exception.Message, null, null);
        }
    }

    public void SynchronizeUploadList(string fileName)
    {
    }

    /// <summary>
    /// The "none" entry carries no Tag, so it yields a null name and ShowCourseware closes the
    /// courseware.
    /// </summary>
    private void SelectCourseware(MenuItem sender)
    {
        if (m_work == null)
        {
            return;
        }
        CoursewareItem file = (CoursewareItem)sender.Tag;
        string fileName = file != null ? file.FileName : null;
        ShowCourseware(fileName);
    }

    /// <summary>
    /// The board counts as having content when it has more than one page, or its first page has
    /// views or a background image; a single empty page with no background skips the question. A
    /// null confirmation result cancels. The method only writes tag 1 with this user as manager;
    /// the pages are rebuilt when OnTagChanged handles that tag change.
    /// </summary>
    public async void ShowCourseware(string coursewareFileName)
    {
        if (m_work == null)
        {
            return;
        }
        try
        {
            bool hasContent = !(m_work.PageCount <= 1 && m_work.GetPage(0).GetAllViews().Count <= 0) || m_work.GetPage(0).BackImage != null;
            if (hasContent)
            {
                string question;
                if (coursewareFileName == null)
                {
                    question = m_isEnglish ? ResourceStringLoader.LoadResourceString(57200) : ResourceStringLoader.LoadResourceString(57148);
                }
                else
                {
                    question = m_isEnglish ? ResourceStringLoader.LoadResourceString(57374) : ResourceStringLoader.LoadResourceString(57322);
                }
                object result = await MessageBox.Show(question, null, null).ConfigureAwait(true);
                if (result == null)
                {
                    return;
                }
            }

            // Old progress and error indicators are hidden before the new tag is written.
            ResetIndicators();
            if (coursewareFileName == null)
            {
                CurrentCoursewareFileInfo emptyInfo = new CurrentCoursewareFileInfo(null, m_mangerID);
                m_work.SetTag(1, emptyInfo.ToTagString());
                return;
            }
            CurrentCoursewareFileInfo fileInfo = new CurrentCoursewareFileInfo(coursewareFileName, m_mangerID);
            m_work.SetTag(1, fileInfo.ToTagString());
        }
        catch (Exception ex)
        {
            ShowError(ResourceStringLoader.LoadResourceString(25766) + ex.Message);
        }
    }

    public void ShowUrlCourseware(string url)
    {
        if (m_work == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(url) || !url.ToLower().StartsWith("http://"))
        {
            throw new Exception(ResourceStringLoader.LoadResourceString(5778));
        }
        CurrentCoursewareFileInfo fileInfo = new CurrentCoursewareFileInfo(url, m_mangerID);
        m_work.SetTag(1, fileInfo.ToTagString());
    }

    /// <summary>
    /// Unlike ShowCourseware(null) it asks no confirmation and does not check for a Work.
    /// </summary>
    public void CloseCourseware()
    {
        CurrentCoursewareFileInfo fileInfo = new CurrentCoursewareFileInfo(null, m_mangerID);
        m_work.SetTag(1, fileInfo.ToTagString());
        ResetIndicators();
    }

    /// <summary>
    /// Deletes the local copy and converted folder of the current file and fetches it again: a URL
    /// through ShowCurrentCourseware, which then finds the file missing and downloads it, and a
    /// listed file through DownloadCourseware. Nothing happens when no file is shown or the local
    /// path falls outside the store.
    /// </summary>
    private void RefreshCurrentCourseware()
    {
        if (m_work == null)
        {
            return;
        }
        CurrentCoursewareFileInfo fileInfo = new CurrentCoursewareFileInfo(m_work.GetTag(1));
        if (fileInfo.FileNameOrUrl == null)
        {
            return;
        }
        // A URL is stored locally under its last path segment, as in ShowCurrentCourseware.
        bool isUrl = fileInfo.FileNameOrUrl.ToLower().StartsWith("http://");
        string localName = isUrl ? ESBasic.Helpers.FileHelper.GetFileNameNoPath(fileInfo.FileNameOrUrl) : fileInfo.FileNameOrUrl;
        if (!IsInFileStore(GetFileStorePath() + localName))
        {
            return;
        }
        ResetIndicators();
        DeleteLocalFile(localName);
        if (isUrl)
        {
            ShowCurrentCourseware();
            return;
        }
        DownloadCourseware(fileInfo.FileNameOrUrl);
    }

    private void OnSynchronizeCompleted(string fileName, bool downloaded, bool succeed)
    {
        // Any transfer's end means no upload is running: the manager runs one at a time.
        m_uploadingFile = null;
        // A failed transfer does nothing more here, and the status keeps its last value.
        if (!succeed)
        {
            return;
        }
        // After a successful download ShowCurrentCourseware runs again, finds the file present and
        // goes on to convert or display it.
        if (downloaded)
        {
            ShowCurrentCourseware();
            return;
        }
        SetStatus(fileName, ConnectionStatus.Uploaded);
    }

    /// <summary>
    /// Handlers are added here and removed only in DetachWork, so call DetachWork before attaching
    /// another Work. m_refreshed is reset so the first display keeps the Work's existing pages. The
    /// transfer manager gets the group ID and its prefixed form.
    /// </summary>
    public void Attach(string userID, string groupID, SOLTADEX.Paint.Work work)
    {
        m_refreshed = false;
        m_mangerID = userID;
        m_groupID = groupID;
        m_work = work;
        string encodedGroup = PrefixHelpers.PrefixHelper.AddPrefix(m_groupID);
        m_transferManager.Initialize(m_groupID, encodedGroup, m_transferView);
        m_work.PageAdded += OnPageAdded;
        m_work.PageRemoved += OnPageRemoved;
        m_work.CurrentPageIndexChanged += OnCurrentPageIndexChanged;
        m_work.TagChanged += OnTagChanged;
        RefreshCoursewareMenu();
        NotifyPageCountChanged();
        SetVisible(m_work.PageCount > 1);
        ShowCurrentCourseware();
    }

    /// <summary>
    /// With lazy loading, the previous page's image is disposed and cleared, and the current page
    /// gets its image from the cache, wrapped with its pixel size; the cursor shows busy meanwhile.
    /// PreCurrentPageIndex below 0 means there is no previous page to release. Nothing
    /// image-related runs without a cache, but the event is raised in every case.
    /// </summary>
    private void OnCurrentPageIndexChanged(int pageIndex, bool isMe)
    {
        if (m_imageCache != null)
        {
            if (m_lazyLoading)
            {
                SetBusy(true);
                SOLTADEX.Paint.Page previousPage = null;
                Image previousImage = null;
                if (m_work.PreCurrentPageIndex >= 0)
                {
                    previousPage = m_work.GetPage(m_work.PreCurrentPageIndex);
                    previousImage = previousPage.BackImage == null ? null : (Image)previousPage.BackImage.Target;
                }
                if (previousImage != null)
                {
                    previousImage.Dispose();
                }
                if (previousPage != null)
                {
                    previousPage.BackImage = null;
                }
                Image image = m_imageCache.GetImage(pageIndex);
                SoltadexImage backImage = null;
                if (image != null)
                {
                    backImage = new SoltadexImage();
                    backImage.Target = image;
                    backImage.Size = new System.Drawing.Size(image.Width, image.Height);
                }
                m_work.CurrentPage.BackImage = backImage;
                SetBusy(false);
            }
            if (m_fitBoundary)
            {
                SoltadexImage currentImage = m_work.CurrentPage.BackImage;
                if (currentImage != null)
                {
                    m_work.Boundary = new System.Drawing.Rectangle(0, 0, currentImage.Size.Width + 20, currentImage.Size.Height + 20);
                }
            }
            InvalidateCanvas();
        }
        if (CurrentPageIndexChanged != null)
        {
            CurrentPageIndexChanged();
        }
    }

    public bool IsLoadingCoursewareImage()
    {
        // ShowInServer is set while the page images of the shown file are being loaded.
        return m_status == ConnectionStatus.ShowInServer;
    }

    /// <summary>
    /// With m_work null, most public methods return early and PageCount reads 0.
    /// </summary>
    public void DetachWork()
    {
        if (m_work != null)
        {
            m_work.PageAdded -= OnPageAdded;
            m_work.PageRemoved -= OnPageRemoved;
            m_work.CurrentPageIndexChanged -= OnCurrentPageIndexChanged;
            m_work.TagChanged -= OnTagChanged;
        }
        m_work = null;
    }

    private void OnPageRemoved(int pageIndex, bool isMe)
    {
        NotifyPageCountChanged();
    }

    /// <summary>
    /// Rebuilds the Work's page ID creator from MaxPageID, then reloads backgrounds so pages get
    /// images from the cache when one exists.
    /// </summary>
    private void OnPageAdded(SOLTADEX.Paint.Page page, bool isMe)
    {
        m_work.PageIDCreator = new ESBasic.ObjectManagement.DefaultCreator(m_work.MaxPageID);
        LoadPageImages();
        NotifyPageCountChanged();
    }

    /// <summary>
    /// The navigator is visible only when the Work has more than one page.
    /// </summary>
    private void NotifyPageCountChanged()
    {
        MainThreadInvoker.RunAction(new CbGeneric(DoNotifyPageCountChanged));
    }

    private void DoNotifyPageCountChanged()
    {
        SetVisible(m_work.PageCount > 1);
        if (PageCountChanged != null)
        {
            this.PageCountChanged();
        }
    }

    private void DownloadCourseware(string fileName)
    {
        MainThreadInvoker.RunWithValue<string>(new CbGeneric<string>(DoDownloadCourseware), fileName);
    }

    /// <summary>
    /// The running transfer is cancelled first. The save path is the launcher path, group ID and
    /// separator joined, e.g. "/data/" + "g1" + "/" gives "/data/g1/".
    /// </summary>
    private void DoDownloadCourseware(string fileName)
    {
        this.Visibility = ControlExtensions.ToVisibility(true);
        m_transferManager.Cancel();
        string savePath = string.Concat(m_launcherPath, m_groupID, ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString());
        m_transferManager.StartDownload(savePath, new string[] { fileName });
        SetStatus(fileName, ConnectionStatus.Downloading);
    }

    /// <summary>
    /// Errors from either branch are logged only, without a message to the user.
    /// </summary>
    private void OnTagChanged(SOLTADEX.Paint.IWork work, int index, string tag, bool isMe)
    {
        try
        {
            if (index == 0)
            {
                RefreshCoursewareMenu();
                // Tag 0 holds the shared list of uploaded files. Any local file not in that list
                // is deleted, so the store follows the list; the copy of a file whose upload is
                // still running is not listed yet and is kept.
                Coursewares coursewares = Coursewares.Deserialize(tag);
                string dir = GetFileStorePath();
                if (!Directory.Exists(dir))
                {
                    return;
                }
                List<string> fileNames = new List<string>();
                DirectoryInfo directoryInfo = new DirectoryInfo(dir);
                foreach (FileInfo fileInfo in directoryInfo.GetFiles())
                {
                    fileNames.Add(fileInfo.Name);
                }
                // A courseware shown from a URL is stored under its last path segment and never
                // listed, so its file is kept as well.
                CurrentCoursewareFileInfo current = m_work.GetTag(1) == null ? new CurrentCoursewareFileInfo() : new CurrentCoursewareFileInfo(m_work.GetTag(1));
                string urlFileName = current.FileNameOrUrl != null && current.FileNameOrUrl.ToLower().StartsWith("http://") ? ESBasic.Helpers.FileHelper.GetFileNameNoPath(current.FileNameOrUrl) : null;
                foreach (string fileName in fileNames)
                {
                    if (!coursewares.Contains(fileName) && fileName != m_uploadingFile && fileName != urlFileName)
                    {
                        DeleteLocalFile(fileName);
                    }
                }
                return;
            }
            if (index == 1)
            {
                // Marks that the courseware was changed while attached, so ShowCurrentCourseware
                // rebuilds the pages for the new file.
                m_refreshed = true;
                ShowCurrentCourseware();
            }
        }
        catch (Exception ex)
        {
            m_logger.Log(ex, ResourceStringLoader.LoadResourceString(5842), ErrorLevel.Standard);
        }
    }

    private void RefreshCoursewareMenu()
    {
        MainThreadInvoker.RunAction(new CbGeneric(DoRefreshCoursewareMenu));
    }

    /// <summary>
    /// Rebuilds the context menu each time: item 1 is the show submenu and item 2 the delete
    /// submenu. The "none" entry is added before the Work check, so it is always present, and it is
    /// checked when tag 1 names no file. Each listed file gets a show entry and a delete entry
    /// sharing one header and tooltip, the tooltip built from file name, size text and short upload
    /// date, and the header limited to 130 by LimitText. The show entry matching the current file
    /// is checked.
    /// </summary>
    private void DoRefreshCoursewareMenu()
    {
        m_canvas.InitializeContextMenu();
        ContextMenu contextMenu = m_canvas.GetContextMenu();
        AppMenuItem showMenu = (AppMenuItem)((ItemsControl<MenuItem>)contextMenu).Items[1];
        AppMenuItem deleteMenu = (AppMenuItem)((ItemsControl<MenuItem>)contextMenu).Items[2];

        AppMenuItem noneItem = new AppMenuItem();
        noneItem.Header = m_isEnglish ? ResourceStringLoader.LoadResourceString(5996) : ResourceStringLoader.LoadResourceString(5982);
        noneItem.MouseDown += OnNoneMenuItemMouseDown;
        m_noneMenuItem = noneItem;
        showMenu.Items.Add(noneItem);

        if (m_work == null)
        {
            return;
        }
        string tagString = m_work.GetTag(0);
        if (tagString == null)
        {
            return;
        }
        CurrentCoursewareFileInfo current = new CurrentCoursewareFileInfo(m_work.GetTag(1));
        if (current.FileNameOrUrl == null)
        {
            m_noneMenuItem.IsChecked = true;
        }

        Coursewares coursewares = Coursewares.Deserialize(tagString);
        for (int i = 0; i < coursewares.Items.Count; i++)
        {
            CoursewareItem item = coursewares.Items[i];
            AppMenuItem showItem = new AppMenuItem();
            showItem.Tag = item;
            string toolTip = string.Format(ResourceStringLoader.LoadResourceString(6012), item.FileName, ESBasic.Helpers.PublicHelper.GetSizeString((ulong)item.Size), item.UploadTime.ToShortDateString());
            string header = SOLTADEX.Linux.CpfRenderHelper.LimitText(toolTip, default(Font), 130);
            showItem.Header = header;
            showItem.ToolTip = toolTip;
            showItem.PreviewMouseDown += OnCoursewareMenuItemMouseDown;
            showMenu.Items.Add(showItem);
            if (item.FileName == current.FileNameOrUrl)
            {
                showItem.IsChecked = true;
            }

            AppMenuItem deleteItem = new AppMenuItem();
            deleteItem.Header = header;
            deleteItem.ToolTip = toolTip;
            deleteItem.Tag = item;
            deleteItem.PreviewMouseDown += OnDeleteMenuItemMouseDown;
            deleteMenu.Items.Add(deleteItem);
        }
    }

    /// <summary>
    /// The Tag set in DoRefreshCoursewareMenu holds the CoursewareItem whose name is deleted.
    /// </summary>
    private void OnDeleteMenuItemMouseDown(object sender, CPF.Input.MouseButtonEventArgs e)
    {
        DeleteCourseware(((CoursewareItem)((MenuItem)sender).Tag).FileName);
    }

    private void OnNoneMenuItemMouseDown(object sender, CPF.RoutedEventArgs e)
    {
        SelectCourseware((MenuItem)sender);
    }

    private void OnCoursewareMenuItemMouseDown(object sender, CPF.Input.MouseButtonEventArgs e)
    {
        SelectCourseware((MenuItem)sender);
    }

    /// <summary>
    /// Returns a new list of the tag 0 items, or null when there is no Work or no tag 0.
    /// </summary>
    public List<CoursewareItem> GetCurCoursewareItem()
    {
        if (m_work == null)
        {
            return null;
        }
        string tagString = m_work.GetTag(0);
        if (tagString == null)
        {
            return null;
        }
        Coursewares coursewares = Coursewares.Deserialize(tagString);
        return new List<CoursewareItem>(coursewares.Items);
    }

    /// <summary>
    /// Per-group store folder from a resource format with launcher path, group ID and separator,
    /// created on demand; null without a Work. The same format with the store path and a file name
    /// whose dots become underscores, e.g. deck.pptx to deck_pptx, names the converted-image
    /// folder.
    /// </summary>
    private string GetFileStorePath()
    {
        if (m_work == null)
        {
            return null;
        }
        string dir = string.Format(ResourceStringLoader.LoadResourceString(6048), m_launcherPath, m_groupID, ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar());
        if (!Directory.Exists(dir))
        {
            Directory.CreateDirectory(dir);
        }
        return dir;
    }

    /// <summary>
    /// Both paths are made absolute and the root gets a trailing separator, so a sibling folder
    /// such as g10 does not match root g1. The path must be strictly longer than the root, so the
    /// root itself is rejected. Example: root /d/g1/ and path /d/g1/../g2/a.png give /d/g2/a.png,
    /// which returns false.
    /// </summary>
    private bool IsInFileStore(string path)
    {
        string store = GetFileStorePath();
        if (store == null || path == null)
        {
            return false;
        }
        string root = Path.GetFullPath(store);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        string full = Path.GetFullPath(path);
        return full.Length > root.Length && full.StartsWith(root, StringComparison.Ordinal);
    }

    /// <summary>
    /// Removes the stored file and its converted-image folder, each only when its path stays inside
    /// the store; a name that leads outside is skipped.
    /// </summary>
    private void DeleteLocalFile(string coursewareName)
    {
        string sourceFile = GetFileStorePath() + coursewareName;
        if (!IsInFileStore(sourceFile))
        {
            return;
        }
        if (File.Exists(sourceFile))
        {
            File.Delete(sourceFile);
        }
        string folder = string.Format(ResourceStringLoader.LoadResourceString(6048), GetFileStorePath(), coursewareName.Replace(".", "_"), ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar());
        if (IsInFileStore(folder) && Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }

    private void UpdateFileMenu(bool hasFile)
    {
        MainThreadInvoker.RunWithValue<bool>(new CbGeneric<bool>(DoUpdateFileMenu), hasFile);
    }

    /// <summary>
    /// Close is visible only with a current file. Item 4 is visible with a file, or when the editor
    /// is visible and management enabled. The canvas is expanded only when no file is shown and the
    /// editor is visible.
    /// </summary>
    private void DoUpdateFileMenu(bool hasFile)
    {
        m_closeMenuItem.Visibility = ControlExtensions.ToVisibility(hasFile);
        MenuItem menuItem = (MenuItem)((ItemsControl<MenuItem>)m_canvas.GetContextMenu()).Items[4];
        menuItem.Visibility = ControlExtensions.ToVisibility(hasFile || m_editorVisible && m_manageEnabled);
        m_canvas.IsExpanded = !hasFile && m_editorVisible;
    }

    private void CheckCoursewareMenuItem(string fileName)
    {
        MainThreadInvoker.RunWithValue<string>(new CbGeneric<string>(DoCheckCoursewareMenuItem), fileName);
    }

    /// <summary>
    /// Entries without a Tag, such as the "none" entry, are checked only when fileName is null; the
    /// others when their file name matches.
    /// </summary>
    private void DoCheckCoursewareMenuItem(string fileName)
    {
        foreach (MenuItem menuItem in m_coursewareMenuItem.Items)
        {
            CoursewareItem file = (CoursewareItem)menuItem.Tag;
            if (file == null)
            {
                menuItem.IsChecked = fileName == null;
                continue;
            }
            menuItem.IsChecked = file.FileName == fileName;
        }
    }

    /// <summary>
    /// Any old image cache is dropped after clearing every page background, so no page keeps a
    /// disposed image. A missing local file starts a download and returns, and a non-image file
    /// without converted images starts a conversion and returns; both completions call this method
    /// again. Status is ShowInServer while the cache is built and the pages filled, then
    /// ShowInLocal. Exceptions appear in the error label.
    /// </summary>
    private void ShowCurrentCourseware()
    {
        if (m_work == null)
        {
            return;
        }
        try
        {
            CurrentCoursewareFileInfo currentCoursewareInfo = new CurrentCoursewareFileInfo(m_work.GetTag(1));
            if (m_imageCache != null)
            {
                foreach (SOLTADEX.Paint.Page page in m_work.Pages)
                {
                    page.BackImage = null;
                }
                m_imageCache.DisposeImages();
                m_imageCache = null;
            }

            SetVisible(false);
            UpdateFileMenu(currentCoursewareInfo.FileNameOrUrl != null);

            if (currentCoursewareInfo.FileNameOrUrl == null)
            {
                if (m_refreshed)
                {
                    // Only the client whose user ID matches the tag's manager clears the Work to
                    // one blank page, and only after a tag change.
                    if (currentCoursewareInfo.ManagerUserID == m_mangerID)
                    {
                        m_work.Clear(true);
                        m_work.NewPage(true);
                        m_work.SetCurrentPage(0, true);
                    }
                }
                CheckCoursewareMenuItem(currentCoursewareInfo.FileNameOrUrl);
                SetVisible(m_work.PageCount > 1);
                SetStatus(null, ConnectionStatus.ShowInLocal);
                if (ImplementStatusEvent != null)
                {
                    ImplementStatusEvent(null);
                }
                return;
            }

            bool isUrl = currentCoursewareInfo.FileNameOrUrl.ToLower().StartsWith("http://");
            string fileName = currentCoursewareInfo.FileNameOrUrl;
            string filePath = GetFileStorePath() + currentCoursewareInfo.FileNameOrUrl;
            if (isUrl)
            {
                fileName = ESBasic.Helpers.FileHelper.GetFileNameNoPath(currentCoursewareInfo.FileNameOrUrl);
                filePath = GetFileStorePath() + fileName;
            }
            // A name that resolves outside the store is refused with an exception, which the catch
            // shows as an error.
            if (!IsInFileStore(filePath))
            {
                throw new UnauthorizedAccessException();
            }

            if (!File.Exists(filePath))
            {
                SetVisible(true);
                // The running transfer is cancelled before the new download starts.
                m_transferManager.Cancel();
                string savePath = string.Concat(m_launcherPath, m_groupID, ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString());
                SetStatus(currentCoursewareInfo.FileNameOrUrl, ConnectionStatus.Downloading);
                if (isUrl)
                {
                    m_transferManager.StartDownloadUrl(savePath, currentCoursewareInfo.FileNameOrUrl);
                }
                else
                {
                    m_transferManager.StartDownload(savePath, new string[] { currentCoursewareInfo.FileNameOrUrl });
                }
                return;
            }

            List<string> list = new List<string>();
            //判断是否是多媒体文件
            bool imageFile = CoursewareFileHelper.IsImage(filePath);
            if (imageFile)
            {
                list.Add(filePath);
            }
            else
            {
                //声明文件转换路径
                string fileConvertPath = string.Format(ResourceStringLoader.LoadResourceString(6048), GetFileStorePath(), fileName.Replace(".", "_"), ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar());
                if (!IsInFileStore(fileConvertPath))
                {
                    throw new UnauthorizedAccessException();
                }
                if (!Directory.Exists(fileConvertPath))
                {
                    Directory.CreateDirectory(fileConvertPath);
                }

                var files = Directory.GetFiles(fileConvertPath).ToItems().ToList();

                // An empty folder means no conversion has produced images yet.
                if (files.Count == 0)
                {
                    SetVisible(true);
                    if (Directory.Exists(fileConvertPath))
                    {
                        // The empty folder just created is removed, so the converter receives a
                        // path that does not exist yet.
                        Directory.Delete(fileConvertPath);
                    }
                    bool converResult = m_imageConvertManager.Start(filePath, fileConvertPath);
                    // Translating when the conversion started; otherwise ShowInLocal with no pages
                    // changed.
                    SetStatus(currentCoursewareInfo.FileNameOrUrl, converResult ? ConnectionStatus.Translating : ConnectionStatus.ShowInLocal);
                    return;
                }
                foreach (var item in files)
                {
                    // Entries from ToItems are joined to the folder path to give full image paths.
                    list.Add(fileConvertPath + item);
                }
            }

            SetStatus(currentCoursewareInfo.FileNameOrUrl, ConnectionStatus.ShowInServer);
            m_imageCache = new LazyImageCache(list, m_lazyLoading);
            // Example: three converted images give a cleared Work with three new pages and page 0
            // current.
            if (m_refreshed)
            {
                m_work.Clear(false);
                for (int i = 0; i < list.Count; i++)
                {
                    m_work.NewPage(false);
                }
                m_work.SetCurrentPage(0, false);
            }

            LoadPageImages();
            CheckCoursewareMenuItem(currentCoursewareInfo.FileNameOrUrl);
            SetVisible(list.Count > 1);
            SetStatus(currentCoursewareInfo.FileNameOrUrl, ConnectionStatus.ShowInLocal);
            if (ImplementStatusEvent != null)
            {
                ImplementStatusEvent(currentCoursewareInfo.FileNameOrUrl);
            }
        }
        catch (Exception exception)
        {
            ShowError(ResourceStringLoader.LoadResourceString(6082) + exception.Message);
        }
    }

    private void SetVisible(bool visible)
    {
        MainThreadInvoker.RunWithValue<bool>(new CbGeneric<bool>(DoSetVisible), visible);
    }

    private void DoSetVisible(bool visible)
    {
        this.Visibility = ControlExtensions.ToVisibility(visible);
    }

    private void ResetIndicators()
    {
        MainThreadInvoker.RunAction(new CbGeneric(DoResetIndicators));
    }

    /// <summary>
    /// Hides progress, transfer view and error label, and empties the error text.
    /// </summary>
    private void DoResetIndicators()
    {
        m_progressOverlay.Visibility = ControlExtensions.ToVisibility(false);
        m_transferView.Visibility = ControlExtensions.ToVisibility(false);
        m_finshedLabel.Visibility = ControlExtensions.ToVisibility(false);
        m_finshedLabel.Text = "";
    }

    /// <summary>
    /// Without a cache nothing changes. In lazy mode every page background is cleared and only the
    /// current page gets its image; otherwise page i gets image i of the cache. The boundary fit
    /// and a repaint follow.
    /// </summary>
    private void LoadPageImages()
    {
        if (m_imageCache == null)
        {
            return;
        }
        for (int i = 0; i < m_work.PageCount; i++)
        {
            SOLTADEX.Paint.Page page = m_work.GetPage(i);
            if (m_lazyLoading)
            {
                page.BackImage = null;
                if (i == m_work.CurrentPageIndex)
                {
                    Image currentImage = m_imageCache.GetImage(i);
                    SoltadexImage currentBackImage = null;
                    if (currentImage != null)
                    {
                        currentBackImage = new SoltadexImage();
                        currentBackImage.Target = currentImage;
                        currentBackImage.Size = new System.Drawing.Size(currentImage.Width, currentImage.Height);
                    }
                    m_work.CurrentPage.BackImage = currentBackImage;
                }
            }
            else
            {
                Image image = m_imageCache.GetImage(i);
                SoltadexImage backImage = null;
                if (image != null)
                {
                    backImage = new SoltadexImage();
                    backImage.Target = image;
                    backImage.Size = new System.Drawing.Size(image.Width, image.Height);
                }
                page.BackImage = backImage;
            }
        }

        if (m_fitBoundary && m_work.CurrentPage != null)
        {
            Image boundaryImage = (Image)m_work.CurrentPage.BackImage.Target;
            if (boundaryImage != null)
            {
                m_work.Boundary = new System.Drawing.Rectangle(0, 0, boundaryImage.Width + 20, boundaryImage.Height + 20);
            }
        }
        InvalidateCanvas();
    }

    private void InvalidateCanvas()
    {
        MainThreadInvoker.RunAction(new CbGeneric(DoInvalidateCanvas));
    }

    private void DoInvalidateCanvas()
    {
        m_canvas.Invalidate();
    }

    private void SetBusy(bool busy)
    {
        MainThreadInvoker.RunWithValue<bool>(new CbGeneric<bool>(DoSetBusy), busy);
    }

    /// <summary>
    /// The wait cursor is set on both this control and the canvas, and the arrow cursor restores
    /// both.
    /// </summary>
    private void DoSetBusy(bool busy)
    {
        this.Cursor = (CPF.Cursor)(busy ? CPF.Cursors.Wait : CPF.Cursors.Arrow);
        m_canvas.Cursor = (CPF.Cursor)(busy ? CPF.Cursors.Wait : CPF.Cursors.Arrow);
    }

    public int PageCount
    {
        get
        {
            if (m_work == null)
            {
                return 0;
            }
            return m_work.PageCount;
        }
    }

    /// <summary>
    /// Reads -1 without a Work. The setter clamps: with 5 pages, 9 becomes 4 and -2 becomes 0.
    /// </summary>
    public int CurrentPageIndex
    {
        get
        {
            if (m_work == null)
            {
                return -1;
            }
            return m_work.CurrentPageIndex;
        }
        set
        {
            if (m_work == null)
            {
                return;
            }
            if (value > m_work.PageCount - 1)
            {
                value = m_work.PageCount - 1;
            }
            if (value < 0)
            {
                value = 0;
            }
            m_work.SetCurrentPage(value, true);
        }
    }

    /// <summary>
    /// Hands the message to DisplayError through MainThreadInvoker.
    /// </summary>
    public void ShowError(string message)
    {
        MainThreadInvoker.RunWithValue<string>(new CbGeneric<string>(DisplayError), message);
    }

    /// <summary>
    /// Writes to the controls directly, and makes the whole control visible so the message shows
    /// even when the presenter was hidden.
    /// </summary>
    public void DisplayError(string message)
    {
        m_finshedLabel.Text = message;
        m_finshedLabel.Visibility = ControlExtensions.ToVisibility(true);
        this.Visibility = ControlExtensions.ToVisibility(true);
    }
}
