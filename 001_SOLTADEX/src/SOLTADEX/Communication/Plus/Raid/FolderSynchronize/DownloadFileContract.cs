/*
 * Holds a download request decoded by PathProvider.HandleInformation. Its server-relative
 * directory and file-relative path, combined under the local root, name the file to send back.
 */
using System.Runtime.CompilerServices;

namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
	public class DownloadFileContract
	{
		private string serverRelativeDir;

		private string fileRelativePath;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DownloadFileContract()
		{
		}

		public string ServerRelativeDir
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return serverRelativeDir;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				serverRelativeDir = value;
			}
		}

		public string FileRelativePath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return fileRelativePath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				fileRelativePath = value;
			}
		}
	}
}
