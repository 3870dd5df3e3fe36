/*
 * Converts folder-sync parameters to and from a transfer comment. BuildComment prepends an
 * embedded prefix string to the Base64 form of the parameters. Parse accepts only comments that
 * begin with that same prefix and returns null for null or unprefixed input.
 */
using System;
using System.Runtime.CompilerServices;
using Resources;

namespace SOLTADEX.Communication.Plus.Raid.FolderSynchronize
{
	public static class Comment4FolderSync
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static FolderSyncParameters? Parse(string comment)
		{
			if (comment == null)
			{
				return null;
			}
			if (!comment.StartsWith(ResourceDecoder.ReadEmbeddedString(14364)))
			{
				return null;
			}
			// Invalid Base64 after the prefix throws here rather than returning null.
			return FolderSyncParameters.Deserialize(comment.Substring(ResourceDecoder.ReadEmbeddedString(14364).Length));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string BuildComment(string fileRelativePath, string serverRelativeDir)
		{
			FolderSyncParameters folderSyncParameters = new FolderSyncParameters { FileRelativePath = fileRelativePath, ServerRelativeDirPath = serverRelativeDir };
			string text = folderSyncParameters.Serialize();
			string result = ResourceDecoder.ReadEmbeddedString(14364) + text;
			return result;
		}
	}
}
