/*
 * Downloads one URL into a local file on a single background thread and reports through events.
 * Start clears the cancel flag and launches DownloadThdFunc, which deletes any existing file,
 * streams the response in 1 KB chunks and raises ProgressChanged after each write. CancelDownload
 * and SetPaused only set flags that the worker checks between reads. The worker then closes both
 * streams through FinishDownloading and raises Completed or Failed on its own thread.
 */
using ESBasic;
using ESBasic.Helpers;
using System;
using System.IO;
using System.Net;
using System.Threading;
using SOLTADEX.CoursewareTransfer.Passive;

namespace Downloads
{
    /// <summary>
    /// HTTP资源下载器(支持单线程)
    /// </summary>
    internal class HttpDownloader
    {
        /// <summary>
        /// 初始化下载器
        /// </summary>
        /// <param name="srcUrl">源URL</param>
        /// <param name="localFilePath">本地文件名</param>
        public HttpDownloader(string srcUrl, string localFilePath)
        {
            SourceUrl = srcUrl;
            LocalFile = localFilePath;
            // Starting at true lets the first Start call pass its guard, so the flag also means
            // "no download running".
            _cancel = true;
        }

        private string SourceUrl { get; }
        private string LocalFile { get; }

        private bool _cancel;
        private bool _pause;
        private FileStream _fs;
        private Stream _responseStream;
        private Thread _thd;

        //one para is this.
        /// <summary>
        /// 下载停止事件
        /// </summary>
        public event CbGeneric<HttpDownloader> Stopped;
        /// <summary>
        /// 下载完成事件
        /// </summary>
        public event CbGeneric<HttpDownloader> Completed;

        /// <summary>
        /// 下载错误时触发
        /// </summary>
        //para1 is this. para2 = error message
        public event CbGeneric<HttpDownloader, string> Failed;

        /// <summary>
        /// progress 
        /// </summary>
        //parameter2:totalLength; parameter3:CurrentPos
        public event CbGeneric<HttpDownloader, ulong, ulong> ProgressChanged;

        /// <summary>
        /// 获取下载器的状态
        /// </summary>
        public HttpDownloaderState GetState()
        {
            return _state;
        }

        private HttpDownloaderState _state = HttpDownloaderState.NotStarted;

        /// <summary>
        /// 获取本地文件名
        /// </summary>
        public string GetFileName()
        {
            return FileHelper.GetFileNameNoPath(LocalFile);
        }

        /// <summary>
        /// 获取源URL
        /// </summary>
        public string GetUrl()
        {
            return SourceUrl;
        }

        /// <summary>
        /// 下载线程函数
        /// </summary>
        private void DownloadThdFunc()
        {
            try
            {
                if (File.Exists(LocalFile))
                {
                    File.Delete(LocalFile);
                }

                // FileShare.ReadWrite lets other code open the file while it is still being
                // written.
                _fs = new FileStream(LocalFile, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                string url = SourceUrl;
                var req = WebRequest.Create(url) as HttpWebRequest;
                var response = req?.GetResponse() as HttpWebResponse;
                // If the server sends no length, ContentLength is -1 and the cast gives
                // ulong.MaxValue. The curPos checks then never end the loop, so completion depends
                // on the ContentLength < 0 test below.
                ulong totalLength = (ulong)response!.ContentLength;

                _responseStream = response.GetResponseStream();

                byte[] bArr = new byte[1024];
                ulong curPos = 0;
                int size = _responseStream.Read(bArr, 0, bArr.Length);
                while (size > 0)
                {
                    // Cancel is checked after a chunk has been read but before it is written, so
                    // that last chunk is dropped.
                    if (_cancel || curPos >= totalLength)
                    {
                        break;
                    }

                    // While paused, nothing new is read and the pending chunk is kept until
                    // resume. A cancel made during the pause still breaks out on the next pass.
                    if (_pause)
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    curPos += (ulong)size;
                    _fs.Write(bArr, 0, size);
                    ProgressChanged?.Invoke(this, totalLength, curPos);
                    size = _responseStream.Read(bArr, 0, bArr.Length);
                }

                // With a 5000-byte file, reads of 1024 bytes bring curPos to 5000, so the download
                // completes. A cancel at 3072 bytes goes to the else branch.
                if (curPos >= totalLength || (response.ContentLength < 0 && !_cancel))
                {
                    _state = HttpDownloaderState.Completed;
                    FinishDownloading();
                    Completed?.Invoke(this);
                }
                else
                {
                    // Both a cancel and a stream that ended early land here. The partial file is
                    // kept on this path.
                    _state = HttpDownloaderState.Cancelled;
                    FinishDownloading();
                    Failed?.Invoke(this, "The download was cancelled or is incomplete.");
                }
            }
            catch (Exception ex)
            {
                // An exception closes the streams and deletes the partial file before its message
                // is passed to Failed.
                FinishDownloading();
                if (File.Exists(LocalFile))
                {
                    File.Delete(LocalFile);
                }

                Failed?.Invoke(this, ex.Message);
            }
        }

        /// <summary>
        /// 开始下载
        /// </summary>
        public void Start()
        {
            // This returns while a download is active, so a second thread is not started. After a
            // completed download the flag stays false and Start does nothing.
            if (!_cancel)
            {
                return;
            }

            _cancel = false;
            _thd = new Thread(DownloadThdFunc);
            _thd.Start();
            _state = HttpDownloaderState.Running;
        }

        /// <summary>
        /// 结束下载
        /// </summary>
        private void FinishDownloading()
        {
            // Nulling the fields afterwards lets a repeated call skip the Close calls.
            _fs?.Close();
            _responseStream?.Close();
            _responseStream = null;
            _fs = null;
        }
        /// <summary>
        /// 取消下载
        /// </summary>
        public void CancelDownload()
        {
            // This only acts once Start has cleared the flag. The worker notices it at its next
            // loop check.
            if (!_cancel)
            {
                _cancel = true;
                _state = HttpDownloaderState.Cancelled;
            }
        }

        /// <summary>
        /// 暂停下载
        /// </summary>
        public void SetPaused(bool bPaused)
        {
            if (bPaused)
            {
                // The pause takes effect only between chunk reads in the worker loop.
                _pause = bPaused;
                _state = HttpDownloaderState.Paused;
            }
            else
            {
                _pause = bPaused;
                _state = HttpDownloaderState.Running;
            }
        }
    }
}
