/*
 * Keeps a client's whiteboard pages in step with a shared courseware list and a shared current
 * courseware, both stored as text in the whiteboard's tags. Tag 0 holds the serialized list of
 * uploaded files and tag 1 holds the file or URL being shown. Writing tag 1 leads to
 * paintTool_TagChanged and then RefreshCurrentFileAndImage, which downloads a missing file, has a
 * non-image file converted to page images, or loads the images as page backgrounds. Each download
 * or conversion ends in a completion handler that refreshes again, so one selection can take
 * several passes before its images appear. InitializeServices must run before AttachWhiteBoard,
 * because attaching hands the message box service and logger it sets to the transfer manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using ESBasic;
using ESBasic.Loggers;
using SOLTADEX.Paint;
using SOLTADEX.Passive;
using SOLTADEX.Passive.WhiteBoard;
using SOLTADEX.CoursewareTransfer.Passive;
using SOLTADEX.Contracts;
using SOLTADEX.Service4Web;
using App.Localization;

namespace CoursewareWhiteBoardSync
{
    /// <summary>
    /// 用户端的白板管理器。
    /// </summary>
    internal class CoursewareSyncController
    {
        /// <summary>
        /// Set by InitializeServices; used to log failures in tag handling, uploads and removals.
        /// </summary>
        IAgileLogger Logger;

        /// <summary>
        /// Base path of local storage; a course's files live under rootFolder plus courseName.
        /// </summary>
        string rootFolder;
        /// <summary>
        /// The attached whiteboard, or null after DetachWhiteBoard; most public methods and
        /// GetCourseRootFolder return early while it is null.
        /// </summary>
        Work paintTool = null;
        string courseName;
        string account;

        CoursewareTransferManager transferManager;
        ImageConvertManager imageConvertManager;
        /// <summary>
        /// Images of the courseware now shown; each refresh releases it before loading another.
        /// </summary>
        PageImageSet pageImageSet;

        IImageConverterFactory imageConvertFactory;
        MessageBoxService workContainer;

        /// <summary>
        /// Chooses between two sets of resource strings for the upload and removal messages.
        /// </summary>
        bool useAlternativeMessages = false;
        /// <summary>
        /// Name of a file copied into the course folder whose upload has not finished; the tag 0
        /// cleanup keeps it even though it is not listed yet.
        /// </summary>
        string uploadingFileName = null;
        /// <summary>
        /// False after attaching and set to true by the first tag 1 change; while true, refreshes
        /// rebuild the page list to match the courseware.
        /// </summary>
        bool displayWhiteBoardWhenAutoChangingCourseware = false;

        /// <summary>
        /// Last state passed to ChangeCoursewareProcessState.
        /// </summary>
        CoursewareProcessState currentState;
        /// <summary>
        /// Raised with course name, file name or URL (null when nothing is open) and the new state.
        /// </summary>
        public event CbGeneric<string, string, CoursewareProcessState> ProcessStateChanged;
        /// <summary>
        /// Raised with course name and the loaded file or URL, or null when the current courseware
        /// was cleared.
        /// </summary>
        public event CbGeneric<string, string> FileLoaded;
        public event CbGeneric<string> CoursewareClosed;

        bool isWorkContainerInitialized = false;
        bool isSyncEnabled = false;
        bool useFileSystemCache = false;
        bool isFixedBoundary = false;

        /// <summary>
        /// Binds a whiteboard to the course: the transfer manager is initialized under the encoded
        /// course name, tag changes are subscribed, and whatever tag 1 already names is refreshed
        /// at once, without rebuilding pages because the display flag is reset here.
        /// </summary>
        public void AttachWhiteBoard(string account, Work paintTool, string courseName)
        {
            this.paintTool = paintTool;
            this.courseName = courseName;
            this.account = account;
            this.displayWhiteBoardWhenAutoChangingCourseware = false;
            string managerAccount = GroupNameEncoder.Encode(this.courseName);

            this.transferManager.Initialize(this.courseName, managerAccount, new MessageLogAdapter(this.workContainer, this.Logger));
            this.paintTool.TagChanged += this.paintTool_TagChanged;
            this.RefreshCurrentFileAndImage();
        }

        /// <summary>
        /// Only drops the reference; the TagChanged handler attached earlier stays subscribed.
        /// </summary>
        public void DetachWhiteBoard()
        {
            this.paintTool = null;
        }

        /// <summary>
        /// Runs once; later calls return at the guard. Both completion handlers are wired here, so
        /// downloads and conversions only lead to refreshes after this call.
        /// </summary>
        public void InitializeServices(MessageBoxService workContainer, IImageConverterFactory imageConvertFactory, IAgileLogger logger)
        {
            if (this.isWorkContainerInitialized)
            {
                return;
            }
            this.isWorkContainerInitialized = true;
            this.imageConvertFactory = imageConvertFactory;
            this.Logger = logger;
            this.transferManager.BeforInitialize();
            this.transferManager.SynchronizeCompleted += this.transferManager_SynchronizeCompleted;
            this.workContainer = workContainer;

            this.imageConvertManager.Initialzie(this.workContainer, this.imageConvertFactory, this.Logger);
            this.imageConvertManager.ConvertCompleted += this.imageConvertManager_ConvertCompleted;
        }

        /// <summary>
        /// Download results go through the conversion handler, so a finished download refreshes and
        /// a failed one marks the file Damaged. An upload result always clears uploadingFileName,
        /// and only a successful upload adds the file to the shared list.
        /// </summary>
        private void transferManager_SynchronizeCompleted(string fileNameOrUrl, bool download, bool succeeded)
        {
            if (download)
            {
                this.imageConvertManager_ConvertCompleted(fileNameOrUrl, succeeded);
                return;
            }

            this.uploadingFileName = null;
            if (!succeeded)
            {
                return;
            }
            this.UpdateCoursewareList(fileNameOrUrl, true);
        }

        /// <summary>
        /// Rebuilds the tag 0 list and writes it back. If tag 0 is still null, nothing changes.
        /// </summary>
        private void UpdateCoursewareList(string fileName, bool add)
        {
            string tag = this.paintTool.GetTag(0);
            if (tag == null)
            {
                return;
            }

            Coursewares coursewares = Coursewares.Deserialize(tag);
            List<CoursewareItem> items = new List<CoursewareItem>();
            if (add)
            {
                // Adding keeps every existing item and appends the new one, without checking for
                // an entry of the same name.
                items.AddRange(coursewares.Items);
                // Reads the size of the copy UploadFile placed in the course folder, so that copy
                // must still exist when the upload completes.
                string fileFullName = Path.Combine(this.rootFolder + this.courseName, fileName);
                FileInfo fileInfo = new FileInfo(fileFullName);
                items.Add(new CoursewareItem(fileName, DateTime.Now, (int)fileInfo.Length));
            }
            else
            {
                // Removing keeps every item whose name differs, so every entry with that name is
                // dropped.
                for (int i = 0; i < coursewares.Items.Count; i++)
                {
                    if (coursewares.Items[i].FileName != fileName)
                    {
                        items.Add(coursewares.Items[i]);
                    }
                }
            }

            Coursewares newCoursewares = new Coursewares(items);
            string newTag = newCoursewares.Serialize();
            // Writing the tag shares the new list, and clients react in their tag 0 handling by
            // deleting files that are no longer listed.
            this.paintTool.SetTag(0, newTag);
        }

        /// <summary>
        /// Also used for finished downloads. Success re-reads tag 1 and moves the file one step
        /// further, to conversion or to loaded pages; failure marks it Damaged.
        /// </summary>
        private void imageConvertManager_ConvertCompleted(string fileNameOrUrl, bool succeeded)
        {
            if (succeeded)
            {
                this.RefreshCurrentFileAndImage();
                return;
            }

            this.ChangeCoursewareProcessState(fileNameOrUrl, CoursewareProcessState.Damaged);
        }

        /// <summary>
        /// The setter stores the flag and then calls OnSyncEnabledChanged.
        /// </summary>
        public bool IsSyncEnabled
        {
            get { return this.isSyncEnabled; }
            set
            {
                this.isSyncEnabled = value;
                this.OnSyncEnabledChanged();
            }
        }

        /// <summary>
        /// 当前是否打开了课件
        /// </summary>
        public bool IsCoursewareLoaded
        {
            get
            {
                if (this.paintTool == null)
                {
                    return false;
                }
                return this.paintTool.GetTag(1) != null;
            }
        }

        /// <summary>
        /// Write-only; the value is read when the next PageImageSet is built and in ShowPageImages,
        /// so a change takes effect on the next load.
        /// </summary>
        public bool IsLazyLoad
        {
            set { this.useFileSystemCache = value; }
        }

        /// <summary>
        /// When true, ShowPageImages sizes the whiteboard boundary to the current page's background
        /// image.
        /// </summary>
        public bool IsFixedBoundary
        {
            get { return this.isFixedBoundary; }
            set { this.isFixedBoundary = value; }
        }

        /// <summary>
        /// Reacts to shared tag writes: index 0 cleans up local files, index 1 loads the newly
        /// selected courseware. Other indexes are ignored.
        /// </summary>
        void paintTool_TagChanged(IWork sender, int index, string newTag, bool isLocal)
        {
            try
            {
                // The list changed. Every local file that is no longer listed is deleted together
                // with its converted page folder, so clients stay in step with the shared list. The
                // copy of a file whose upload is still running is not listed yet and is kept.
                if (index == 0)
                {
                    string tag = newTag;
                    Coursewares collection = Coursewares.Deserialize(tag);

                    // While no whiteboard is attached, this returns null, and
                    // Directory.Exists(null) is false, so the cleanup stops.
                    string rootFolder = GetCourseRootFolder();
                    if (!Directory.Exists(rootFolder))
                    {
                        return;
                    }
                    List<string> existingFileNames = new List<string>();
                    DirectoryInfo dir = new DirectoryInfo(rootFolder);
                    foreach (FileInfo each in dir.GetFiles())
                    {
                        existingFileNames.Add(each.Name);
                    }

                    // A courseware opened from a URL is stored under its bare file name and never
                    // listed, so its file is kept as well.
                    CurrentCoursewareFileInfo current = this.paintTool.GetTag(1) == null ? new CurrentCoursewareFileInfo() : new CurrentCoursewareFileInfo(this.paintTool.GetTag(1));
                    // The prefix that marks a URL comes from the same resource string used in
                    // RefreshCurrentFileAndImage and OpenCourseware, so all three agree on what
                    // counts as a URL.
                    string urlFileName = current.FileNameOrUrl != null && current.FileNameOrUrl.ToLower().StartsWith(ResourceStringLoader.LoadResourceString(5766)) ? ESBasic.Helpers.FileHelper.GetFileNameNoPath(current.FileNameOrUrl) : null;
                    foreach (string each in existingFileNames)
                    {
                        if (!collection.Contains(each) && each != this.uploadingFileName && each != urlFileName)
                        {
                            this.DeleteLocalFile(each);
                        }
                    }

                    return;
                }

                if (index == 1)
                {
                    // From now on, refreshes rebuild the page list so every client shows the new
                    // courseware's pages.
                    this.displayWhiteBoardWhenAutoChangingCourseware = true;
                    this.RefreshCurrentFileAndImage();
                    return;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged here, not shown to the user.
                this.Logger.Log(ex, ResourceStringLoader.LoadResourceString(5842), ErrorLevel.Standard);
            }
        }

        private void OnSyncEnabledChanged()
        {
        }

        /// <summary>
        /// Central loading step, run on attach, on each tag 1 change and after each finished
        /// download or conversion. It moves the file through Downloading, Converting or LoadImages
        /// to Idel, stopping at the first step still pending. Failures are shown in a message box.
        /// </summary>
        private void RefreshCurrentFileAndImage()
        {
            if (this.paintTool == null)
            {
                return;
            }

            try
            {
                CurrentCoursewareFileInfo fileInfo = new CurrentCoursewareFileInfo(this.paintTool.GetTag(1));
                // Clears the old backgrounds and releases the old image set first, so no page
                // shows images from the previous courseware during a download or conversion.
                if (this.pageImageSet != null)
                {
                    foreach (SOLTADEX.Paint.Page each in this.paintTool.Pages)
                    {
                        each.BackImage = null;
                    }
                    this.pageImageSet.Clear();
                    this.pageImageSet = null;
                }

                if (fileInfo.FileNameOrUrl == null)
                {
                    //由于如果没有Manager发送图片在远程打开（有时是隐式的，如转换完毕的瞬间被拦截掉了）而导致没有白板时，学生端迟迟不能显示白板
                    //RoomOwner有可能没有设置MovingOwner，这样也会导致白板不显示，所以只能用这种方式来保证每个学生端都显示白板
                    if (this.displayWhiteBoardWhenAutoChangingCourseware)
                    {
                        // Only the client whose account matches the manager in the tag rebuilds an
                        // empty whiteboard with one page.
                        if (fileInfo.ManagerUserID == account)
                        {
                            this.paintTool.Clear(true);
                            this.paintTool.NewPage(true);
                            this.paintTool.SetCurrentPage(0, true);
                        }
                    }

                    this.ChangeCoursewareProcessState(null, CoursewareProcessState.Idel);
                    if (this.FileLoaded != null)
                    {
                        this.FileLoaded(this.courseName, null);//远程课件已经切换
                    }
                    this.RaiseCoursewareClosed();

                    return;
                }

                bool isUrl = fileInfo.FileNameOrUrl.ToLower().StartsWith(ResourceStringLoader.LoadResourceString(5766));
                string fileName = fileInfo.FileNameOrUrl;
                // A URL is stored locally under its bare file name, so later passes find the
                // downloaded copy in the course folder.
                string nativeFullName = GetCourseRootFolder() + fileInfo.FileNameOrUrl;
                if (isUrl)
                {
                    fileName = ESBasic.Helpers.FileHelper.GetFileNameNoPath(fileInfo.FileNameOrUrl);
                    nativeFullName = GetCourseRootFolder() + fileName;
                }
                // A name containing path parts such as ".." could resolve outside the course
                // folder; such entries are marked Damaged instead of being read or written.
                if (!this.IsInCourseRootFolder(nativeFullName))
                {
                    this.ChangeCoursewareProcessState(fileInfo.FileNameOrUrl, CoursewareProcessState.Damaged);
                    return;
                }
                if (!File.Exists(nativeFullName))
                {
                    // Any running transfer is cancelled before starting this one. Its completion
                    // calls this method again, and the file is then found.
                    this.transferManager.Cancel();
                    string fileFolder = string.Concat(this.rootFolder, this.courseName, ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString());
                    this.ChangeCoursewareProcessState(fileInfo.FileNameOrUrl, CoursewareProcessState.Downloading);
                    if (isUrl)
                    {
                        this.transferManager.StartDownloadUrl(fileFolder, fileInfo.FileNameOrUrl);
                    }
                    else
                    {
                        this.transferManager.StartDownload(fileFolder, new string[] { fileInfo.FileNameOrUrl });
                    }
                    return;
                }

                List<string> imageFileNames = new List<string>();
                bool isImage = CoursewareFileHelper.IsImage(nativeFullName);
                if (isImage)
                {
                    imageFileNames.Add(nativeFullName);
                }
                else
                {
                    // Converted pages live in a per-file folder under the course folder whose name
                    // is formatted from the file name.
                    string offspringFolder = string.Format(ResourceStringLoader.LoadResourceString(6048), GetCourseRootFolder(), fileName.Replace(ResourceStringLoader.LoadResourceString(6070), ResourceStringLoader.LoadResourceString(6076)), ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar());
                    if (!this.IsInCourseRootFolder(offspringFolder))
                    {
                        this.ChangeCoursewareProcessState(fileInfo.FileNameOrUrl, CoursewareProcessState.Damaged);
                        return;
                    }
                    if (!Directory.Exists(offspringFolder))
                    {
                        Directory.CreateDirectory(offspringFolder);
                    }
                    List<string> imageFileList = ESBasic.Helpers.FileHelper.GetOffspringFiles(offspringFolder);
                    // An empty folder means the file has not been converted yet. The folder is
                    // removed, the converter is started, and the state shows whether it could
                    // start.
                    if (imageFileList.Count == 0)
                    {
                        ESBasic.Helpers.FileHelper.DeleteDirectory(offspringFolder);
                        bool result = this.imageConvertManager.Start(nativeFullName, offspringFolder);

                        this.ChangeCoursewareProcessState(fileInfo.FileNameOrUrl, result ? CoursewareProcessState.Converting : CoursewareProcessState.Damaged);

                        return;
                    }

                    foreach (string each in imageFileList)
                    {
                        // The order GetOffspringFiles returns is the page order.
                        imageFileNames.Add(offspringFolder + each);
                    }
                }

                this.ChangeCoursewareProcessState(fileInfo.FileNameOrUrl, CoursewareProcessState.LoadImages);

                this.pageImageSet = new PageImageSet(imageFileNames, useFileSystemCache);

                // Adds one page per image and goes to page 0; for example, a three-page document
                // gives pages 0 to 2.
                if (this.displayWhiteBoardWhenAutoChangingCourseware)
                {
                    this.paintTool.Clear(false);
                    for (int i = 0; i < imageFileNames.Count; i++)
                    {
                        this.paintTool.NewPage(false);
                    }
                    this.paintTool.SetCurrentPage(0, false);
                }

                //显示图片文件
                this.ShowPageImages();

                this.ChangeCoursewareProcessState(fileInfo.FileNameOrUrl, CoursewareProcessState.Idel);

                if (this.FileLoaded != null)
                {
                    this.FileLoaded(this.courseName, fileInfo.FileNameOrUrl);//远程课件已经切换
                }
            }
            catch (Exception ex)
            {
                this.ShowMessage(ResourceStringLoader.LoadResourceString(6082) + ex.Message);
            }
        }

        /// <summary>
        /// Checks the type, copies the file into the course folder, then uploads the original.
        /// Images are always accepted; other files only when the converter factory lists their
        /// extension.
        /// </summary>
        public void UploadFile(string localFileName)
        {
            try
            {
                if (this.paintTool == null)
                {
                    return;
                }

                string extendName = ESBasic.Helpers.FileHelper.GetExtendName(localFileName);
                if (!CoursewareFileHelper.IsImage(extendName))
                {
                    List<string> supportedFileTypes = this.imageConvertFactory != null ? this.imageConvertFactory.GetSupportedFileTypes() : null;
                    if (supportedFileTypes == null || !supportedFileTypes.Contains(extendName))
                    {
                        string title = this.useAlternativeMessages ? ResourceStringLoader.LoadResourceString(5482) : ResourceStringLoader.LoadResourceString(5464);
                        this.workContainer.ShowMessageBox(string.Format(ResourceStringLoader.LoadResourceString(5540), title, extendName));
                        return;
                    }
                }

                string targetPath = this.GetCourseRootFolder() + ESBasic.Helpers.FileHelper.GetFileNameNoPath(localFileName);
                // Set before the copy so the tag 0 cleanup does not delete the copy while the
                // upload is still running.
                this.uploadingFileName = ESBasic.Helpers.FileHelper.GetFileNameNoPath(localFileName);
                File.Copy(localFileName, targetPath, true);

                this.transferManager.StartUpload(new string[] { localFileName });
            }
            catch (Exception ex)
            {
                string detail = string.Format(ResourceStringLoader.LoadResourceString(5558), this.GetCourseRootFolder(), localFileName);
                this.Logger.Log(ex, ResourceStringLoader.LoadResourceString(5630) + detail, ErrorLevel.Standard);
                this.workContainer.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// 删除课件
        /// </summary>
        internal void RemoveCoursewareFile(string localFileName)//课件的名字
        {
            try
            {
                if (this.paintTool == null)
                {
                    return;
                }
                this.DeleteLocalFile(localFileName);
                this.UpdateCoursewareList(localFileName, false);

                string message;
                if (!this.useAlternativeMessages)
                {
                    message = string.Format(ResourceStringLoader.LoadResourceString(25530), localFileName);
                }
                else
                {
                    message = string.Format(ResourceStringLoader.LoadResourceString(25558), localFileName);
                }
                this.workContainer.ShowMessageBox(message);
            }
            catch (Exception ex)
            {
                this.Logger.Log(ex, ResourceStringLoader.LoadResourceString(25616), ErrorLevel.Standard);
                this.workContainer.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// 设置并打开正在播放的文件。
        /// </summary>
        public void SetCurrentCourseware(string fileNameOrUrl)
        {
            if (this.paintTool == null)
            {
                return;
            }

            try
            {
                this.ClearForChangingCourseware();

                CurrentCoursewareFileInfo fileInfo;
                if (fileNameOrUrl == null)
                {
                    fileInfo = new CurrentCoursewareFileInfo(null, account);
                }
                else
                {
                    fileInfo = new CurrentCoursewareFileInfo(fileNameOrUrl, account);
                }

                this.paintTool.SetTag(1, fileInfo.ToTagString());
            }
            catch (Exception ex)
            {
                this.ShowMessage(ResourceStringLoader.LoadResourceString(25766) + ex.Message);
            }
        }

        /// <summary>
        /// Only accepts text starting with the resource URL prefix and throws otherwise. The caller
        /// must handle that exception, because it is not caught here.
        /// </summary>
        public void OpenCourseware(string url)
        {
            if (this.paintTool == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(url) || !url.ToLower().StartsWith(ResourceStringLoader.LoadResourceString(5766)))
            {
                throw new Exception(ResourceStringLoader.LoadResourceString(5778));
            }

            CurrentCoursewareFileInfo fileInfo = new CurrentCoursewareFileInfo(url, account);
            this.paintTool.SetTag(1, fileInfo.ToTagString());
        }

        /// <summary>
        /// Deletes any local copy and converted pages, then downloads the file again, so it is
        /// always fetched fresh. Null or empty names are ignored.
        /// </summary>
        internal void OpenResource(string fileName)
        {
            try
            {
                if (this.paintTool == null)
                {
                    return;
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                this.ClearForChangingCourseware();
                this.DeleteLocalFile(fileName);
                this.DownloadFile(fileName);
            }
            catch (Exception ex)
            {
                this.workContainer.ShowMessageBox(ex.Message);
            }
        }

        #region 私有函数

        /// <summary>
        /// Builds the course folder path from rootFolder, courseName and the separator, and creates
        /// the folder if missing. Returns null while no whiteboard is attached, and callers that
        /// append a file name then work with just that name.
        /// </summary>
        string GetCourseRootFolder()
        {
            if (this.paintTool == null)
            {
                return null;
            }

            string root = string.Format(ResourceStringLoader.LoadResourceString(6048), this.rootFolder, this.courseName, ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar());
            if (!Directory.Exists(root))
            {
                Directory.CreateDirectory(root);
            }

            return root;
        }

        void DeleteLocalFile(string localFileName)
        {
            // Both the file and its converted page folder are checked against the course folder
            // first, and a path outside it is left untouched.
            string localFileFullName = this.GetCourseRootFolder() + localFileName;
            if (!this.IsInCourseRootFolder(localFileFullName))
            {
                return;
            }
            ESBasic.Helpers.FileHelper.DeleteFile(localFileFullName);
            string convertedFolder = string.Format(string.Concat(ResourceStringLoader.LoadResourceString(25784), ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString()), this.GetCourseRootFolder(), localFileName.Replace(ResourceStringLoader.LoadResourceString(6070), ResourceStringLoader.LoadResourceString(6076)));
            if (!this.IsInCourseRootFolder(convertedFolder))
            {
                return;
            }
            ESBasic.Helpers.FileHelper.DeleteDirectory(convertedFolder);
        }

        /// <summary>
        /// True only for paths strictly below the course folder, after full normalization. For
        /// example, with root C:\r\c\, C:\r\c\a.ppt passes, the root itself fails the length test,
        /// and C:\r\c\..\x.ppt resolves to C:\r\x.ppt and fails. The comparison ignores case.
        /// </summary>
        private bool IsInCourseRootFolder(string path)
        {
            string root = this.GetCourseRootFolder();
            if (root == null || path == null)
            {
                return false;
            }

            string fullRoot = Path.GetFullPath(root);
            // Adds a trailing separator so a sibling such as C:\r\cc\ does not match root C:\r\c.
            if (!fullRoot.EndsWith(Path.DirectorySeparatorChar.ToString()) && !fullRoot.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                fullRoot += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            return fullPath.Length > fullRoot.Length && fullPath.StartsWith(fullRoot, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Cancels any running transfer, then starts one download into the course folder; the
        /// completion handler refreshes when it finishes.
        /// </summary>
        private void DownloadFile(string fileName)
        {
            this.transferManager.Cancel();
            string fileFolder = string.Concat(this.rootFolder, this.courseName, ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString());
            this.transferManager.StartDownload(fileFolder, new string[] { fileName });
            this.ChangeCoursewareProcessState(fileName, CoursewareProcessState.Downloading);
        }

        private void ChangeCoursewareProcessState(string fileNameOrUrl, CoursewareProcessState newState)
        {
            this.currentState = newState; //必须及时更新状态，否则结果是对的，但是UI会刷新错乱。
            if (this.ProcessStateChanged == null)
            {
                return;
            }

            this.ProcessStateChanged(this.courseName, fileNameOrUrl, newState);
        }

        /// <summary>
        /// Assigns page backgrounds from pageImageSet by page index. A missing image leaves that
        /// page with no background.
        /// </summary>
        private void ShowPageImages()
        {
            if (this.pageImageSet == null)
            {
                return;
            }

            for (int i = 0; i < this.paintTool.PageCount; i++)
            {
                SOLTADEX.Paint.Page page = this.paintTool.GetPage(i);
                // In lazy mode, only the current page gets its image and every other page is
                // cleared, so only one page image is held at a time.
                if (this.useFileSystemCache)
                {
                    page.BackImage = null;
                    if (i == this.paintTool.CurrentPageIndex)
                    {
                        CPF.Drawing.Image img = this.pageImageSet.GetImage(i);
                        SoltadexImage soltadexImage = null;
                        if (img != null)
                        {
                            soltadexImage = new SoltadexImage();
                            soltadexImage.Target = img;
                            soltadexImage.Size = new Size(img.Width, img.Height);
                        }
                        this.paintTool.CurrentPage.BackImage = soltadexImage;
                    }
                }
                else
                {
                    CPF.Drawing.Image img = this.pageImageSet.GetImage(i);
                    SoltadexImage soltadexImage = null;
                    if (img != null)
                    {
                        soltadexImage = new SoltadexImage();
                        soltadexImage.Target = img;
                        soltadexImage.Size = new Size(img.Width, img.Height);
                    }
                    page.BackImage = soltadexImage;
                }
            }

            if (this.isFixedBoundary && this.paintTool.CurrentPage != null)
            {
                SoltadexImage image = this.paintTool.CurrentPage.BackImage;
                if (image != null)
                {
                    // A 20-unit margin is added to the image size; for example, an 800×600 image
                    // gives a boundary of 820×620.
                    this.paintTool.Boundary = new Rectangle(0, 0, image.Size.Width + 20, image.Size.Height + 20);
                }
            }
        }

        #endregion

        /// <summary>
        /// Shows the text through the message box service set in InitializeServices.
        /// </summary>
        public void ShowMessage(string message)
        {
            this.workContainer.ShowMessageBox(message);
        }

        private void ClearForChangingCourseware()
        {
        }

        /// <summary>
        /// Raised only if a handler is attached, with the course name.
        /// </summary>
        public void RaiseCoursewareClosed()
        {
            if (this.CoursewareClosed != null)
            {
                this.CoursewareClosed(this.courseName);
            }
        }
    }
}
