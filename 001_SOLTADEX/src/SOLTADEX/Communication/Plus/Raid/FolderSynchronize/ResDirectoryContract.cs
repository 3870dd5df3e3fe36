/*
 * Describes a directory in reply to a ReqDirectoryInfo query: the file list from the
 * offspring-file search plus a total size, serialized by PathProvider.HandleQuery.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
	public class ResDirectoryContract
	{
		private List<string> files;

		private int totalSize;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ResDirectoryContract(List<string> _files, int size)
		{
			// The empty list and zero are overwritten at once, so Files references the caller's
			// list rather than a copy.
			files = new List<string>();
			totalSize = 0;
			files = _files;
			totalSize = size;
		}

		public List<string> Files
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return files;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				files = value;
			}
		}

		public int TotalSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return totalSize;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				totalSize = value;
			}
		}
	}
}
