using System;
using System.Collections.Generic;
using System.IO;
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
        public void CoursewareUploadedByOneUser_LandsInTheGroupsServerFolder_AndAnotherUsersDownloadOfAFileItLacksFails()
        {
            string root = Path.Combine(Path.GetTempPath(), "cw" + Guid.NewGuid().ToString("N"));
            string serverDir = Path.Combine(root, "server"), dirA = Path.Combine(root, "aa01"), dirB = Path.Combine(root, "bb02");
            byte[] content = new byte[100000];
            new Random(7).NextBytes(content);
            Directory.CreateDirectory(dirA);
            File.WriteAllBytes(Path.Combine(dirA, "lesson.pdf"), content);
            string token = PrefixHelpers.PrefixHelper.AddPrefix("g1");

            IMultimediaServer server = BehindTheGate.StartServer();
            server.CoursewaresRootPath = serverDir;
            Multimedia.MultimediaSession a = BehindTheGate.StartSession(server, "aa01", s => s.CoursewaresRootPath = dirA);
            // The downloader is the program's shared manager, which BeforInitialize takes.
            Multimedia.MultimediaSession b = BehindTheGate.StartSession(server, "bb02", s => s.CoursewaresRootPath = dirB);
            BehindTheGate.Share(b);
            try
            {
                // The uploader runs in this process too, so it cannot be the shared manager: its
                // transfer manager gets a's session and channel where BeforInitialize puts them.
                CoursewareTransferManager upload = new CoursewareTransferManager();
                upload.multimediaManager = a;
                typeof(CoursewareTransferManager).GetField("fileTransceiverClient", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(upload, a.GetDeviceClient(MultimediaDeviceType.WhiteBoard).GetConnection());
                upload.Initialize("g1", token, new View());
                Assert.True(Run(upload, () => upload.StartUpload(Path.Combine(dirA, "lesson.pdf"))));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(serverDir, "g1", "lesson.pdf")));

                CoursewareTransferManager download = new CoursewareTransferManager();
                download.BeforInitialize();
                download.Initialize("g1", token, new View());
                // The server finds a file through a hidden format string (28610), which the stand-in
                // cannot give, so only a file the group's folder lacks is asked for: the server says so.
                Assert.False(Run(download, () => download.StartDownload(b.CoursewaresRootPath, "missing.pdf")));
                Assert.False(File.Exists(Path.Combine(dirB, "missing.pdf")));
            }
            finally
            {
                a.Dispose();
                b.Dispose();
                server.Close();
                Directory.Delete(root, true);
            }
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
