/*
 * Serves and receives courseware files over a client session, whose file controller and
 * custom-message controller carry the traffic. SetTypes and SetDirectory must run before
 * Initialize, which subscribes to incoming file requests and to completed transfers. An incoming
 * file request is accepted only when its comment parses and the target path stays under localDir.
 * A DownloadFiles message either gets a FileNotExistNotify reply or starts sending the file back,
 * and a ReqDirectoryInfo query returns a serialized listing. Every path built from remote input is
 * checked with IsUnderLocalDir before any disk call uses it.
 */
using System;
using System.Collections.Generic;
using System.Text;

using SOLTADEX.CoursewareTransfer;

using App.Localization;
using CompactSerialization;
using Events;
using FileEvents;
using Handling;
using Messages;
using Protocol2;
using Receiving;
using Sending;
using Transport2;
using ESBasic.Helpers;
using System.IO;
using ESBasic;
namespace CoursewareTransferHandlers
{
    /// <summary>
    /// 处理自定义信息
    /// </summary>
    internal class CoursewareTransferHandler : ClientBase
    {
        #region  字段

        /// <summary>
        /// Message type codes this instance answers to, used for routing in CanHandle,
        /// HandleInformation and HandleQuery.
        /// </summary>
        private CoursewareTransferTypes informationTypes;
        private string localDir;
        private ClientSession superClient;

        /// <summary>
        /// Multicast delegate of subscribers, each told the path of every completed received file;
        /// it is null while none are attached.
        /// </summary>
        private CbGeneric<string> filesReceived = null;

        #endregion //end 字段


        #region  属性

        public CoursewareTransferTypes GetTypes()
        {
            return this.informationTypes;
        }

        public void SetTypes(CoursewareTransferTypes types)
        {
            this.informationTypes = types;
        }

        /// <summary>
		/// 本地资源根目录，接收的文件以及自定义的相对路径，存放于此之下
		/// </summary>
		public string GetDirectory()
        {
            return this.localDir;
        }

        /// <summary>
        /// Appends the separator from FileHelper when dir lacks it and creates the folder if
        /// absent, so later concatenations can add relative parts directly.
        /// </summary>
        public void SetDirectory(string dir)
        {
            this.localDir = dir;
            if (!this.localDir.EndsWith(FileHelper.GetFilePathSeparatorChar().ToString()))
            {
                this.localDir += FileHelper.GetFilePathSeparatorChar().ToString();
            }
            if (!Directory.Exists(this.localDir))
            {
                Directory.CreateDirectory(this.localDir);
            }
        }

        public void AddCallback(CbGeneric<string> callback)
        {
            this.filesReceived += callback;
        }

        public void RemoveCallback(CbGeneric<string> callback)
        {
            this.filesReceived -= callback;
        }

        /// <summary>
        /// Requires SetDirectory first, because with localDir still null Directory.CreateDirectory
        /// throws ArgumentNullException; calling this twice attaches both event handlers twice.
        /// </summary>
        public void Initialize(ClientSession session)
        {
            this.superClient = session;

            if (Directory.Exists(this.localDir) == false)
            {
                Directory.CreateDirectory(this.localDir);
            }
            //监听会话事件
            this.superClient.GetFileController().FileRequestReceived += new FileRequestHandler(this.OnClientFileRequestReceived);
            this.superClient.GetFileController().FileReceivingEvents.FileTransCompleted += new CbGeneric<FileTransCompletedArgs>(this.OnReceivingFileCompleted);
        }



        #endregion //end 属性

        private void OnReceivingFileCompleted(FileTransCompletedArgs e)
        {
            if (this.filesReceived != null)
            {
                // The completion args are cast to FileTaskInfo to get the received file's path that
                // subscribers receive.
                this.filesReceived(((FileTaskInfo)(object)e).GetFilePath());
            }
        }   
       

        /// <summary>
        /// Decides where an incoming file is saved: localDir, then ServerRelativeDirPath, then
        /// FileRelativePath from the comment. The method returns without calling BeginReceiveFile
        /// when the comment lacks the transfer prefix or the resolved path escapes localDir.
        /// </summary>
        private void OnClientFileRequestReceived(string msgID, string relativeRoot, string localFile, ulong fileSize, FileRequestKind requestKind, string comment)
        {
            //构造要保存的本地根路径：解析 Comment 协议运输参数
            CoursewareTransferParameters p = Comment4CoursewareTransfer.Parse(comment);
            if (p == null)
            {
                //error: 运输参数异常
                return;
            }

            string dir = this.localDir + FileHelper.GetFilePathSeparatorChar().ToString() + p.ServerRelativeDirPath + FileHelper.GetFilePathSeparatorChar().ToString() + p.FileRelativePath;
            if (!this.IsUnderLocalDir(dir))
            {
                return;
            }
            // Runs only after the containment check has passed.
            FileHelper.EnsureDirectoryExist(dir);

            ((IFileReceiver)this.superClient.GetFileController()).BeginReceiveFile(msgID, dir);
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath so that .. segments collapse, and gives each a
        /// trailing separator so a sibling folder sharing a prefix is rejected: root C:\data\
        /// against C:\data2\x becomes C:\data\ against C:\data2\x\, and the ordinal StartsWith
        /// fails. A path equal to the root passes.
        /// </summary>
        private bool IsUnderLocalDir(string path)
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string root = Path.GetFullPath(this.localDir);
            if (!root.EndsWith(sep))
            {
                root += sep;
            }
            string full = Path.GetFullPath(path);
            if (!full.EndsWith(sep))
            {
                full += sep;
            }
            return full.StartsWith(root, StringComparison.Ordinal);
        }

        /// <summary>
        /// Depends on SetTypes having run, since informationTypes is read directly.
        /// </summary>
        public bool CanHandle(int type)
        {
            return this.informationTypes.Contains(type);
        }

        public void HandleInformation(string srcClientUid, int type1, byte[] content)
        {
            
            // Message types other than DownloadFiles are ignored.
            if (type1 == this.informationTypes.DownloadFiles)
            {
                //resource transduce
                DownloadFileContract downloadRequest = CompactObjectSerializer.Instance().Deserialize<DownloadFileContract>(content, 0);

                // The server path comes from a resource format string filled with localDir, the
                // request's ServerRelativeDir, its FileRelativePath and the separator.
                string fileInServer = string.Format(ResourceStringLoader.LoadResourceString(28610), this.localDir, downloadRequest.ServerRelativeDir, downloadRequest.FileRelativePath, FileHelper.GetFilePathSeparatorChar());
                                
                // An escaped path and a missing file get the same reply: the bare file name, UTF-8
                // encoded, under FileNotExistNotify, which CoursewareTransferListener decodes.
                if (!this.IsUnderLocalDir(fileInServer) || !File.Exists(fileInServer))
                {
                    string fileNotExistRes = FileHelper.GetFileNameNoPath(fileInServer);
                    this.superClient.GetCustomizeController().Send(srcClientUid, this.informationTypes.FileNotExistNotify, Encoding.UTF8.GetBytes(fileNotExistRes));
                    return;
                }
                //OMCS方法是用 发送端建立、接收端(是客户端)被动等待的方式发送文件的。这里需要把顺序调过来。
                string comment = Comment4CoursewareTransfer.BuildComment(downloadRequest.FileRelativePath, "");
                // The comment carries FileRelativePath with an empty server directory, so a
                // receiver running OnClientFileRequestReceived saves the file under its own
                // localDir plus that relative path.
                string msgID;
                ((IFileSender)this.superClient.GetFileController()).BeginSendFile(srcClientUid, fileInServer, comment, out msgID);
            }   
        }



        /// <summary>
        /// Answers ReqDirectoryInfo with a serialized ResDirectoryContract. It returns null for any
        /// other type, or when the UTF-8 relative path in body resolves outside localDir.
        /// </summary>
        public byte[] HandleQuery(string srcClientUid, int informationType, byte[] body)
        {
            byte[] b = null;

            if (informationType == this.informationTypes.ReqDirectoryInfo)
            {
                string content = Encoding.UTF8.GetString(body);
                string path = string.Format(ResourceStringLoader.LoadResourceString(28644), this.localDir, content, FileHelper.GetFilePathSeparatorChar());
                if (!this.IsUnderLocalDir(path))
                {
                    return b;
                }
                // The size and the file list are both gathered for the same resolved path.
                UInt64 directorySize = FileHelper.GetDirectorySize(path);

                List<string> files = FileHelper.GetOffspringFiles(path);
                ResDirectoryContract res = new ResDirectoryContract(files, directorySize);
                b = CompactObjectSerializer.Instance().Serialize<ResDirectoryContract>(res);

            }
            return b;
        }






    }
}
