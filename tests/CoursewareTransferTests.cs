using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using ESBasic;
using SOLTADEX.CoursewareTransfer.Passive;
using SOLTADEX.Passive;
using SOLTADEX.Server;
using Xunit;

namespace SOLTADEX.Tests
{
    [Collection("Server")]
    public class CoursewareTransferTests
    {
        [Fact]
        public void CoursewareUploadedByOneUser_LandsInTheGroupsServerFolder_AndInTheListOfTheBoardsMembers_AndAnotherUsersDownloadOfAFileItLacksFailsForItsManagerAlone()
        {
            string root = Path.Combine(Path.GetTempPath(), "cw" + Guid.NewGuid().ToString("N"));
            string serverDir = Path.Combine(root, "server") + Path.DirectorySeparatorChar, dirA = Path.Combine(root, "aa01"), dirB = Path.Combine(root, "bb02");
            byte[] content = new byte[100000];
            new Random(7).NextBytes(content);
            Directory.CreateDirectory(dirA);
            foreach (string name in new[] { "lesson.pdf", "page.pdf", "board.pdf" })
            {
                File.WriteAllBytes(Path.Combine(dirA, name), content);
            }
            // The group's board: RefreshCoursewares("g1") names it by a hidden prefix (1272) and the
            // ID, which the stand-in gives as its number.
            string group = Resources.ResourceDecoder.ReadEmbeddedString(1272) + "g1";
            string token = PrefixHelpers.PrefixHelper.AddPrefix(group);

            IMultimediaServer server = BehindTheGate.StartServer();
            server.CoursewaresRootPath = serverDir;
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "aa01", s => s.CoursewaresRootPath = dirA);
            // The downloader is the program's shared manager, which BeforInitialize takes.
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", s => s.CoursewaresRootPath = dirB);
            BehindTheGate.Share(b);
            // b shows the group's whiteboard with its courseware bar, as the program does.
            SOLTADEX.Linux.WhiteBoardConnector connector = new SOLTADEX.Linux.WhiteBoardConnector();
            try
            {
                CpfPanelTests.ShowAndConnect(connector, b, group);
                CoursewarePresenter bar = (CoursewarePresenter)typeof(SOLTADEX.Linux.WhiteBoardConnector).GetField("coursewarePresenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(connector);

                // The uploader runs in this process too, so it cannot be the shared manager: its
                // transfer manager gets a's session and channel where BeforInitialize puts them.
                CoursewareTransferManager upload = new CoursewareTransferManager();
                upload.multimediaManager = a;
                typeof(CoursewareTransferManager).GetField("fileTransceiverClient", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(upload, a.GetDeviceClient(MultimediaDeviceType.WhiteBoard).GetChannelClient());
                upload.Initialize(group, token, new View());
                Assert.True(Run(upload, () => upload.StartUpload(Path.Combine(dirA, "lesson.pdf"))));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(serverDir, group, "lesson.pdf")));
                Assert.True(Lists(bar, "lesson.pdf"));
                // b's courseware bar uploads a file: its status is then the uploaded one.
                bar.UploadFile(Path.Combine(dirA, "page.pdf"));
                Assert.True(SpinWait.SpinUntil(() => bar.Status == ConnectionStatus.Uploaded, 5000));

                CoursewareTransferManager download = new CoursewareTransferManager();
                download.BeforInitialize();
                download.Initialize(group, token, new View());
                // The server finds a file through a hidden format string (28610), which the stand-in
                // cannot give, so only a file the group's folder lacks is asked for: the server says so.
                Assert.False(Run(download, () => download.StartDownload(b.CoursewaresRootPath, "missing.pdf")));
                Assert.False(File.Exists(Path.Combine(dirB, "missing.pdf")));
                // The failure is the asking manager's alone: the bar's manager and b's connection still work.
                bar.UploadFile(Path.Combine(dirA, "board.pdf"));
                Assert.True(Lists(bar, "board.pdf"));

                // The server sends the board's list again, as its folder now holds it.
                File.WriteAllText(Path.Combine(serverDir, group, "notes.txt"), "notes");
                server.RefreshCoursewares("g1");
                Assert.True(Lists(bar, "notes.txt"));
            }
            finally
            {
                connector.Disconnect();
                a.Dispose();
                b.Dispose();
                server.Close();
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void HttpDownloader_CompletesAFileServedWithoutALength()
        {
            int port = WebBridgeTests.FreePort();
            HttpListener web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:" + port + "/");
            web.Start();
            string file = Path.GetTempFileName();
            try
            {
                web.BeginGetContext(ar => { HttpListenerResponse response = web.EndGetContext(ar).Response; response.SendChunked = true; response.OutputStream.Write(new byte[3000], 0, 3000); response.Close(); }, null);
                Downloads.HttpDownloader downloader = new Downloads.HttpDownloader("http://127.0.0.1:" + port + "/lesson.pdf", file);
                BlockingCollection<string> ended = new BlockingCollection<string>();
                downloader.Completed += d => ended.Add("completed");
                downloader.Failed += (d, error) => ended.Add(error);
                downloader.Start();
                string end;
                Assert.True(ended.TryTake(out end, 10000));
                Assert.Equal("completed", end);
                Assert.Equal(3000, new FileInfo(file).Length);
            }
            finally
            {
                web.Close();
                File.Delete(file);
            }
        }

        [Fact]
        public void WebCoursewareDownload_CancelledByTheUser_StopsAndEndsAsFailed_AndRefusesASecondStartMeanwhile()
        {
            int port = WebBridgeTests.FreePort();
            HttpListener web = new HttpListener();
            web.Prefixes.Add("http://127.0.0.1:" + port + "/");
            web.Start();
            string dir = Path.Combine(Path.GetTempPath(), "cw" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            ManualResetEvent ended = new ManualResetEvent(false);
            try
            {
                // The page sends half its length, and no more.
                web.BeginGetContext(ar => { HttpListenerResponse response = web.EndGetContext(ar).Response; response.ContentLength64 = 6000; response.OutputStream.Write(new byte[3000], 0, 3000); ended.WaitOne(5000); }, null);
                CoursewareTransferManager manager = new CoursewareTransferManager();
                manager.multimediaManager = (Multimedia.MultimediaSession)MultimediaManagerFactory.GetSingleton(true);
                manager.Initialize("g1", "token", new View());
                string url = "http://127.0.0.1:" + port + "/lesson.pdf";
                Assert.False(Run(manager, () => { manager.StartDownloadUrl(dir, url); Assert.ThrowsAny<Exception>(() => manager.StartDownloadUrl(dir, url)); manager.Cancel(); }));
                // As the courseware bar does, another download may start straight after the cancel.
                manager.StartDownloadUrl(dir, url);
                manager.Cancel();
            }
            finally
            {
                ended.Set();
                web.Close();
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Waits up to five seconds for the board's courseware list, as the bar reads it, to name the file.
        /// </summary>
        private static bool Lists(CoursewarePresenter bar, string fileName)
        {
            return SpinWait.SpinUntil(() => { List<SOLTADEX.Contracts.CoursewareItem> items = bar.GetCurCoursewareItem(); return items != null && items.Exists(item => item.FileName == fileName); }, 5000);
        }

        /// <summary>
        /// Starts a run and waits for its end: whether it succeeded.
        /// </summary>
        private static bool Run(CoursewareTransferManager manager, CbGeneric start)
        {
            bool succeeded = false;
            ManualResetEvent ended = new ManualResetEvent(false);
            manager.SynchronizeCompleted += (fileName, isDownload, ok) => { succeeded = ok; ended.Set(); };
            start();
            Assert.True(ended.WaitOne(10000), "the transfer did not end");
            return succeeded;
        }

        private class View : ICoursewareTransferView
        {
            public event CbGeneric Disposed;

            public event CbGeneric CancelClicked;

            public void ShowFileTransProgress(string ssCourseId, ulong transferredSize, ulong totalSize) { }

            public void SetVisiable(bool isVisiable) { }

            public void SetState4Downloading(string err, bool showBar) { }

            public void OnTransferDisruptted(string ssCourseId, string reason) { }

            public void ShowNewTotalProgress(List<string> files, int curIndex, bool isUploading) { }

            public void OnTransferCompleted(string ssCourseId, bool isSuccessful) { }
        }
    }
}
