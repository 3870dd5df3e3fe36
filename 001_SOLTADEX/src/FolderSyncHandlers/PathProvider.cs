/*
 * Serves one side of folder synchronization under LocalDirectory. StartListening stores a chat
 * connection and subscribes to its incoming file requests and completed transfers. Requests with a
 * folder-sync comment are received under the root, and completed transfers raise FileReceived. As
 * an information handler it answers directory queries with a serialized file list and size. It
 * answers download requests with the file, or with a not-found notice. Paths built from remote
 * input pass IsWithinLocalDirectory before any file system access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using ahjV6DT3meDtWkDGXMg;
using CacheModels;
using Callbacks2;
using ClientInfo;
using Dispatch;
using ESBasic;
using ESBasic.Helpers;
using Infrastructure;
using o6CYgFWjuDDVMxsrD09;
using SOLTADEX.Communication.Plus.Raid.FolderSynchronize;
using Resources;
using FileTransferManagement;
using vA8D8Pf3qp91pvUuhoh;
using X3y7FQoPTycJ7Awpj5T;

namespace FolderSyncHandlers
{
	internal class PathProvider : ClientBase, IInformationHandler
	{
		private FolderSyncInfoTypes infoTypes;

		private string localDirectory;

		private ChatConnection connection;

		public event CbGeneric<string> FileReceived;

		public FolderSyncInfoTypes InfoTypes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return infoTypes;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				infoTypes = value;
			}
		}

		public string LocalDirectory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return localDirectory;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The stored value ends with a separator, and the folder exists once it is
				// assigned.
				localDirectory = value;
				if (!localDirectory.EndsWith(FileHelper.GetFilePathSeparatorChar()))
				{
					localDirectory += FileHelper.GetFilePathSeparatorChar().ToString();
				}
				if (!Directory.Exists(localDirectory))
				{
					Directory.CreateDirectory(localDirectory);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartListening(ChatConnection chatConnection)
		{
			// The stored connection is used later by the request and download handlers.
			connection = chatConnection;
			if (!Directory.Exists(localDirectory))
			{
				Directory.CreateDirectory(localDirectory);
			}
			connection.GetEventQueue().FileRequestReceived += new FileRequestHandler(OnFileRequestReceived);
			connection.GetEventQueue().FileReceivingEvents.FileTransCompleted += new CbGeneric<FileItem>(OnFileTransCompleted);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFileTransCompleted(FileItem fileItem)
		{
			EntryQuery entry = (EntryQuery)(object)fileItem;
			if (FileReceived != null)
			{
				FileReceived(entry.FyFegx54NG());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFileRequestReceived(string fileID, string senderID, string fileName, ulong fileSize, CacheEntry permit, string comment)
		{
			// A null result means the comment was null or lacked the folder-sync prefix, and this
			// handler leaves such requests unanswered.
			FolderSyncParameters folderSyncParameters = Comment4FolderSync.Parse(comment);
			if (folderSyncParameters == null)
			{
				return;
			}
			// With '/' as the separator, root /sync/, server dir docs and file a/b.txt give
			// /sync//docs/a/b.txt.
			string text = localDirectory + FileHelper.GetFilePathSeparatorChar() + folderSyncParameters.ServerRelativeDirPath + FileHelper.GetFilePathSeparatorChar() + folderSyncParameters.FileRelativePath;
			if (!IsWithinLocalDirectory(text))
			{
				return;
			}
			FileHelper.EnsureDirectoryExist(text);
			((TreiJ7Tz2LqwfIRtc9N)connection.GetEventQueue()).BeginReceiveFile(fileID, text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanHandle(int inforType)
		{
			// Routing uses membership in infoTypes, but each Handle method still checks for its
			// one specific code.
			return infoTypes.Contains(inforType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void HandleInformation(string clientIP, int inforType, byte[] info)
		{
			if (inforType != infoTypes.DownloadFiles)
			{
				return;
			}
			DownloadFileContract downloadFileContract = ObjectSerializer.DefaultSerializer().Deserialize<DownloadFileContract>(info, 0);
			// An embedded format string joins the root, the server dir, the file path and the
			// separator.
			string text = string.Format(ResourceDecoder.ReadEmbeddedString(14390), localDirectory, downloadFileContract.ServerRelativeDir, downloadFileContract.FileRelativePath, FileHelper.GetFilePathSeparatorChar());
			if (!IsWithinLocalDirectory(text))
			{
				return;
			}
			if (!File.Exists(text))
			{
				// Only the UTF-8 file name goes back to clientIP, not the local path.
				connection.GetCredentials().Send(clientIP, infoTypes.FileNotExistNotify, Encoding.UTF8.GetBytes(FileHelper.GetFileNameNoPath(text)));
				return;
			}
			// The comment carries an empty server directory, so parsing it yields an empty
			// ServerRelativeDirPath.
			string comment = Comment4FolderSync.BuildComment(downloadFileContract.FileRelativePath, string.Empty);
			((ITransferNotifier)connection.GetEventQueue()).BeginSendFile(clientIP, text, comment, out string msgGuid);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public byte[]? HandleQuery(string clientIP, int inforType, byte[] info)
		{
			if (inforType != infoTypes.ReqDirectoryInfo)
			{
				return null;
			}
			// The payload is the relative directory as UTF-8 text, and a null return means the
			// query was not handled or was rejected.
			string text = Encoding.UTF8.GetString(info);
			string directoryPath = string.Format(ResourceDecoder.ReadEmbeddedString(14424), localDirectory, text, FileHelper.GetFilePathSeparatorChar());
			if (!IsWithinLocalDirectory(directoryPath))
			{
				return null;
			}
			ulong directorySize = FileHelper.GetDirectorySize(directoryPath);
			List<string> offspringFiles = FileHelper.GetOffspringFiles(directoryPath);
			ResDirectoryContract resDirectoryContract = new ResDirectoryContract(offspringFiles, directorySize);
			return ObjectSerializer.DefaultSerializer().Serialize<ResDirectoryContract>(resDirectoryContract);
		}

		private bool IsWithinLocalDirectory(string path)
		{
			// Both paths are resolved and stripped of trailing separators. The candidate must then
			// equal the root or start with the root plus a separator, compared ordinally. Example:
			// root /sync with /sync/../other/f resolves to /other/f and fails. /syncX/f also fails
			// because of the appended separator.
			char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
			string baseFull = Path.GetFullPath(localDirectory).TrimEnd(separators);
			string full = Path.GetFullPath(path).TrimEnd(separators);
			if (string.Equals(full, baseFull, StringComparison.Ordinal))
			{
				return true;
			}
			return full.StartsWith(baseFull + Path.DirectorySeparatorChar, StringComparison.Ordinal);
		}
	}
}
