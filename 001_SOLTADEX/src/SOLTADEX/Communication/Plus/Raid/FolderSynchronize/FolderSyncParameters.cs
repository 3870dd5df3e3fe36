/*
 * Carries the two relative paths of a folder-sync transfer and converts them to text and back.
 * Serialize encodes the object with the default serializer and then Base64, and Deserialize
 * reverses both steps.
 */
using System;
using System.Runtime.CompilerServices;
using Infrastructure;

namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
	[Serializable]
	public class FolderSyncParameters
	{
		private string fileRelativePath;

		private string serverRelativeDirPath;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FolderSyncParameters()
		{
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

		public string ServerRelativeDirPath
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return serverRelativeDirPath;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				serverRelativeDirPath = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Serialize()
		{
			// Base64 lets the serialized bytes travel inside the text comment that
			// Comment4FolderSync builds.
			byte[] inArray = ObjectSerializer.DefaultSerializer().Serialize<FolderSyncParameters>(this);
			return Convert.ToBase64String(inArray);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FolderSyncParameters Deserialize(string base64)
		{
			// FromBase64String throws FormatException for non-Base64 input, and there is no null
			// fallback.
			byte[] array = Convert.FromBase64String(base64);
			return ObjectSerializer.DefaultSerializer().Deserialize<FolderSyncParameters>(array, 0);
		}
	}
}
