/*
 * Keeps one drawing board per name and keeps each board's tag slot 0 in step with the files in
 * that board's folder under the transfer handler's directory. GetOrCreateWork builds a board on
 * first request, reads the folder into slot 0 and subscribes OnWorkTagChanged to the board's tag
 * changes. When a courseware file changes, the board name is taken from the file's parent folder,
 * the file list is rebuilt, stored in slot 0 and broadcast as a TagChangedContract. A new slot-0
 * list deletes local files it does not name, and slot 1 updates the board's current file name or
 * URL.
 */
using System.Collections.Generic;
using SOLTADEX.Paint;

namespace CoursewareSync
{
	internal class CoursewareSyncManager : WorkLookup
	{
		/// <summary>
		/// Boards by name. GetOrCreateWork adds entries under a lock on this dictionary, and every
		/// other method here only reads it.
		/// </summary>
		private System.Collections.Generic.SortedDictionary<string, SOLTADEX.Paint.Work> workDictionary;
		/// <summary>
		/// Size of every new board's boundary rectangle, anchored at the origin.
		/// </summary>
		private System.Drawing.Size workSize;
		private SOLTADEX.Contracts.SOLTADEXInfoTypes infoTypes;
		private PaintBroadcaster paintBroadcaster;
		private PaintSessionManager sessionManager;
		private SOLTADEX.Paint.WBBroadcastTypes broadcastTypes;
		private CoursewareTransferHandlers.CoursewareTransferHandler transferHandler;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnWorkFileNotified(string workName, string fileName)
		{
			if (!workDictionary.ContainsKey(workName))
			{
				return;
			}

			Work work = workDictionary[workName];
			WorkTags.WorkTag workTag = (WorkTags.WorkTag)work.NonSerializedTag;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void OnCoursewareFileChanged(string filePath)
		{
			string directory = ESBasic.Helpers.FileHelper.GetFileDirectory(filePath);
			// Dropping a trailing separator makes LastIndexOf find the separator before the folder
			// name: "root/Math/a.pdf" gives "root/Math/", then "root/Math", so the board name is
			// "Math".
			if (directory.EndsWith(ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString()))
			{
				directory = directory.Substring(0, directory.Length - 1);
			}

			// With no separator, index is -1 and Substring(0) keeps the whole directory string as
			// the board name.
			int index = directory.LastIndexOf(ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar());
			string workName = directory.Substring(index + 1);
			UpdateCoursewares(workName);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PublishTagChange(string name)
		{
			// The name is prefixed with a localized resource string, so only a board registered
			// under that combined name is refreshed.
			UpdateCoursewares(App.Localization.ResourceStringLoader.LoadResourceString(20996) + name);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateCoursewares(string workName)
        {
			// An unknown name means no board exists, so nothing is stored or broadcast. Boards
			// only come into being through GetOrCreateWork.
			if (!workDictionary.ContainsKey(workName))
			{
				return;
			}

			Work work = workDictionary[workName];
			SOLTADEX.Contracts.Coursewares coursewares = GetCoursewares(workName);
			string tag = coursewares.Serialize();
			work.SetTag(0, tag);

			byte[] data = CompactSerialization.CompactObjectSerializer.Instance().Serialize<SOLTADEX.Paint.TagChangedContract>(new SOLTADEX.Paint.TagChangedContract(0, tag));
			// Sends the same slot-0 list under the board name, so peers receive the list that was
			// just stored locally.
			paintBroadcaster.Broadcast(workName, broadcastTypes.TagChanged, data, SOLTADEX.Communication.Basic.ActionTypeOnChannelIsBusy.Continue);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SOLTADEX.Contracts.Coursewares GetCoursewares(string workName)
        {
			SOLTADEX.Contracts.Coursewares coursewares = new SOLTADEX.Contracts.Coursewares();
			// Folder path is the root directory plus the board name plus a separator. A name such
			// as ".." would point outside the root, and the check below then returns an empty
			// list.
			string directory = transferHandler.GetDirectory() + workName + ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString();
			if (!IsInsideDirectory(transferHandler.GetDirectory(), directory) || !System.IO.Directory.Exists(directory))
			{
				return coursewares;
			}

			// File names are treated as relative to the folder, since each one is appended to
			// directory to open it and is stored as given in the item.
			List<string> files = ESBasic.Helpers.FileHelper.GetOffspringFiles(directory);
			for (int index = 0; index < files.Count; index++)
			{
				bool skipped = files[index].EndsWith(App.Localization.ResourceStringLoader.LoadResourceString(28016));
				if (!skipped)
				{
					System.IO.FileInfo fileInfo = new System.IO.FileInfo(directory + files[index]);
					// Each item records the relative name, the creation time and the length cast
					// to int.
					SOLTADEX.Contracts.CoursewareItem item = new SOLTADEX.Contracts.CoursewareItem(files[index], fileInfo.CreationTime, (int)fileInfo.Length);
					coursewares.Items.Add(item);
				}
			}

			return coursewares;
		}

        private static bool IsInsideDirectory(string baseDirectory, string path)
        {
            // Both separator kinds are trimmed and the root gets exactly one separator back.
            // Without that, "/data/rootX" would pass as inside "/data/root".
            char[] separators = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory).TrimEnd(separators) + System.IO.Path.DirectorySeparatorChar;
            // The root itself trims to a string without the separator, so it does not count as
            // inside. An empty board name therefore fails.
            string full = System.IO.Path.GetFullPath(path).TrimEnd(separators);
            // Ordinal comparison, so the match is case-sensitive.
            return full.StartsWith(root, System.StringComparison.Ordinal);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Work GetOrCreateWork(string workName)
        {
			lock (workDictionary)
			{
				// The check and the add happen under one lock, so two concurrent callers for a new
				// name get the same Work.
				if (!workDictionary.ContainsKey(workName))
				{
					Work work = new Work();

					work.Name = workName;
					work.Boundary = new System.Drawing.Rectangle(new System.Drawing.Point(0, 0), workSize);
					SOLTADEX.Contracts.Coursewares coursewares = GetCoursewares(workName);
					string tag = coursewares.Serialize();
					work.SetTag(0, tag);
					// Per-board state kept outside the serialized tags. OnWorkTagChanged casts it
					// back to WorkTag for slot 1.
					work.NonSerializedTag = new WorkTags.WorkTag();
					// A new board starts with one page, made current.
					work.NewPage(true);
					work.CurrentPageIndex = 0;
					// Subscribed only when the board is created, so the handler is attached once
					// per board.
					work.TagChanged += new ESBasic.CbGeneric<IWork, int, string, bool>(OnWorkTagChanged);
					workDictionary.Add(workName, work);
				}

				return workDictionary[workName];
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnWorkTagChanged(SOLTADEX.Paint.IWork work, int tagIndex, string tag, bool fromRemote)
        {
            try
            {
                // A new list in slot 0 means every file in the board folder that is not named in
                // it, other than one with the skipped suffix, is deleted from disk.
                if (tagIndex == 0)
                {
                    string name = work.Name;
                    SOLTADEX.Contracts.Coursewares coursewares = SOLTADEX.Contracts.Coursewares.Deserialize(tag);
                    string dir = transferHandler.GetDirectory() + name + ESBasic.Helpers.FileHelper.GetFilePathSeparatorChar().ToString();
                    if (!IsInsideDirectory(transferHandler.GetDirectory(), dir) || !System.IO.Directory.Exists(dir))
                    {
                        return;
                    }
                    List<string> files = ESBasic.Helpers.FileHelper.GetOffspringFiles(dir);
                    foreach (string file in files)
                    {
                        // The list's entries are matched against the same relative names that
                        // GetCoursewares stores.
                        if (!coursewares.Contains(file) && !file.EndsWith(App.Localization.ResourceStringLoader.LoadResourceString(28016)))
                        {
                            ESBasic.Helpers.FileHelper.DeleteFile(dir + file);
                        }
                    }
                    return;
                }

                if (tagIndex == 1)
                {
                    // Slot 1 holds the current courseware file info, parsed from the tag string.
                    SOLTADEX.Contracts.CurrentCoursewareFileInfo info = new SOLTADEX.Contracts.CurrentCoursewareFileInfo(tag);
                    WorkTags.WorkTag workTag = (WorkTags.WorkTag)work.NonSerializedTag;
                    workTag.SetFileNameOrUrl(info.FileNameOrUrl);
                    return;
                }
            }
            catch (System.Exception)
            {
            }
        }
	}
}
