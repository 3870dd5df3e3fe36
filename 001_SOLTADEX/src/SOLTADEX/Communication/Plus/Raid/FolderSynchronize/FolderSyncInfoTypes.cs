/*
 * Holds the three information type codes that PathProvider checks. ReqDirectoryInfo marks
 * directory queries, DownloadFiles marks download requests, and FileNotExistNotify marks the reply
 * when a requested file is missing.
 */
using System.Runtime.CompilerServices;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;

namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
	public partial class FolderSyncInfoTypes : BaseInformationTypes
	{
		private int reqDirectoryInfo;

		private int downloadFiles;

		private int fileNotExistNotify;

		/// <summary>
		/// The parameterless form delegates with the value -300 and sets no codes itself.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FolderSyncInfoTypes()
			: this(-300)
		{
		}

		public int ReqDirectoryInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return reqDirectoryInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				reqDirectoryInfo = value;
			}
		}

		public int DownloadFiles
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return downloadFiles;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				downloadFiles = value;
			}
		}

		public int FileNotExistNotify
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return fileNotExistNotify;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				fileNotExistNotify = value;
			}
		}
	}
}
