/*
 * Keeps one shared whiteboard Work per board name and keeps its courseware list (tag 0) in step
 * with the files in that board's directory under the courseware root. GetOrCreateWork builds each
 * Work on first request and subscribes Work_TagChanged to it. Through that handler, a new list in
 * tag 0 deletes unlisted files, and a new current file in tag 1 resets the record of members who
 * have loaded it. File change notices are mapped to a board name, and that board's list is rebuilt
 * from disk and broadcast on the channel. NotifyCoursewareLoaded reports how many group members
 * have loaded the current file.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using ESBasic;
using ESBasic.Helpers;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Contracts;
using SOLTADEX.Paint;

namespace CoursewareSync
{
    internal class PaintWorkManager : Core2.CoursewareServiceBase
    {
        /// <summary>
        /// Keyed by board name; each Work's NonSerializedTag holds a WorkTags that the other
        /// methods cast back. Entries are only added, and only inside the lock in GetOrCreateWork.
        /// </summary>
        private SortedDictionary<string, Work> works;
        /// <summary>
        /// Size of the drawing area each new Work gets as its boundary, anchored at (0, 0).
        /// </summary>
        private Size boardSize;
        private SOLTADEXInfoTypes infoTypes;
        private Broadcasting2.Channel channel;
        private Indexing.CoursewareIndex coursewareIndex;
        private WBBroadcastTypes broadcastTypes;
        private Storage2.PathProvider pathProvider;

        public PaintWorkManager(SOLTADEXInfoTypes infoTypes, WBBroadcastTypes broadcastTypes, Size boardSize, Broadcasting2.Channel channel, Indexing.CoursewareIndex coursewareIndex, Storage2.PathProvider pathProvider)
        {
            this.works = new SortedDictionary<string, Work>();
            this.infoTypes = infoTypes;
            this.broadcastTypes = broadcastTypes;
            this.boardSize = boardSize;
            this.channel = channel;
            this.coursewareIndex = coursewareIndex;
            this.pathProvider = pathProvider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveWorkTag(string workName, string memberID)
        {
            // Unknown board names are ignored; no Work is created here.
            if (this.works.ContainsKey(workName))
            {
                Work work = this.works[workName];
                WorkState.WorkTags workTags = (WorkState.WorkTags)work.NonSerializedTag;
                workTags.RemoveTag(memberID);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnCoursewareFileChanged(string filePath)
        {
            // The board name is the last segment of the file's directory, and a trailing separator
            // is trimmed first so the result is not an empty segment. For a file in ...\board1\
            // the name is board1.
            string text = FileHelper.GetFileDirectory(filePath);
            if (text.EndsWith(FileHelper.GetFilePathSeparatorChar()))
            {
                text = text.Substring(0, text.Length - 1);
            }
            int num = text.LastIndexOf(FileHelper.GetFilePathSeparatorChar());
            string file = text.Substring(num + 1);
            this.BroadcastCoursewares(file);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyChanged(string name)
        {
            // The board name is an embedded prefix followed by name.
            this.BroadcastCoursewares(Resources.ResourceDecoder.ReadEmbeddedString(1272) + name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BroadcastCoursewares(string workName)
        {
            // Only boards that already exist are refreshed; a name with no Work causes no disk
            // read and no broadcast.
            if (this.works.ContainsKey(workName))
            {
                Work work = this.works[workName];
                Coursewares coursewares = this.LoadCoursewares(workName);
                string serialized = coursewares.Serialize();
                // The fresh list replaces tag 0 locally, then the same value is sent as a
                // TagChanged contract with key 0, so other members receive the list the server
                // holds.
                work.SetTag(0, serialized);
                byte[] data = Infrastructure.ObjectSerializer.DefaultSerializer().Serialize<TagChangedContract>(new TagChangedContract(0, serialized));
                this.channel.Broadcast(workName, this.broadcastTypes.TagChanged, data, ActionTypeOnChannelIsBusy.Continue);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Coursewares LoadCoursewares(string workName)
        {
            Coursewares coursewares = new Coursewares();
            // The board directory is root + name + separator. The root check below stops names
            // such as ..\x from listing a directory outside the root.
            string path = this.pathProvider.GetCoursewaresRootPath() + workName + FileHelper.GetFilePathSeparatorChar().ToString();
            if (this.IsWithinCoursewareRoot(path) && Directory.Exists(path))
            {
                // Entries are appended to path below, so they are used as names relative to the
                // board directory.
                List<string> offspringFiles = FileHelper.GetOffspringFiles(path);
                for (int i = 0; i < offspringFiles.Count; i++)
                {
                    // Files with the embedded suffix are left out of the list; the same suffix
                    // exempts them from deletion in Work_TagChanged.
                    if (!offspringFiles[i].EndsWith(Resources.ResourceDecoder.ReadEmbeddedString(1282)))
                    {
                        FileInfo fileInfo = new FileInfo(path + offspringFiles[i]);
                        // Length is cast to int, so for a file over int.MaxValue bytes the
                        // recorded size is not its real size.
                        CoursewareItem item = new CoursewareItem(offspringFiles[i], fileInfo.CreationTime, (int)fileInfo.Length);
                        coursewares.Items.Add(item);
                    }
                }
            }
            // The list is empty when the directory is missing, lies outside the root, or has no
            // eligible files.
            return coursewares;
        }

        /// <summary>
        /// Returns true only when the resolved path lies strictly below the resolved root. For a
        /// root of C:\cw, which becomes C:\cw\, the name board1 gives C:\cw\board1\ and passes. The
        /// name ..\x resolves to C:\x\ and fails the prefix test, and an empty name resolves to the
        /// root itself and fails the length test.
        /// </summary>
        private bool IsWithinCoursewareRoot(string path)
        {
            try
            {
                string root = this.pathProvider.GetCoursewaresRootPath();
                // A null or empty root is resolved against the current directory.
                string rootFull = Path.GetFullPath(string.IsNullOrEmpty(root) ? "." : root);
                // The trailing separator stops a sibling such as C:\cw2 from matching the prefix
                // C:\cw.
                if (!rootFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    rootFull += Path.DirectorySeparatorChar;
                }
                string full = Path.GetFullPath(path);
                return full.Length > rootFull.Length && full.StartsWith(rootFull, System.StringComparison.Ordinal);
            }
            catch (System.Exception)
            {
                // Any error while resolving either path is treated as outside the root.
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void NotifyCoursewareLoaded(string workName, string memberID, string fileName)
        {
            if (this.works.ContainsKey(workName))
            {
                Work work = this.works[workName];
                WorkState.WorkTags workTags = (WorkState.WorkTags)work.NonSerializedTag;
                string coursewareItemName = workTags.GetWorkName();
                // The member is counted only when fileName matches the board's current courseware,
                // which is set through tag 1.
                if (coursewareItemName == fileName)
                {
                    workTags.AddTag(memberID);
                    List<string> list = this.coursewareIndex.GetMembersInChatGroup(workName);
                    // The member is still recorded even when the group is empty and nothing is
                    // broadcast.
                    if (list == null || list.Count == 0)
                    {
                        return;
                    }
                    // Carries the group size and the number of members who have loaded the current
                    // file, for example 5 and 3.
                    CoursewareLoadedNotifyContract data = new CoursewareLoadedNotifyContract(workName, fileName, list.Count, workTags.GetTags().Count);
                    byte[] data2 = Infrastructure.ObjectSerializer.DefaultSerializer().Serialize<CoursewareLoadedNotifyContract>(data);
                    this.channel.Broadcast(workName, this.infoTypes.CoursewareLoadedNotify, data2, ActionTypeOnChannelIsBusy.Continue);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Work GetOrCreateWork(string workName)
        {
            // The lock makes the check and the add one step, so two callers asking for the same
            // new name get a single Work.
            lock (this.works)
            {
                if (!this.works.ContainsKey(workName))
                {
                    Coursewares coursewares = this.LoadCoursewares(workName);
                    Work work = new Work();
                    // Must be set before anything reads it, since RemoveWorkTag,
                    // NotifyCoursewareLoaded and Work_TagChanged cast it to WorkTags.
                    work.NonSerializedTag = new WorkState.WorkTags();
                    work.Name = workName;
                    work.SetTag(0, coursewares.Serialize());
                    work.Boundary = new Rectangle?(new Rectangle(new Point(0, 0), this.boardSize));
                    work.NewPage();
                    // The handler is subscribed after the initial SetTag, so that call runs
                    // without it.
                    work.TagChanged += this.Work_TagChanged;
                    this.works.Add(workName, work);
                }
                return this.works[workName];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Work_TagChanged(IWork work, int key, string value, bool flag)
        {
            try
            {
                // Tag 0 is the courseware list. Any file in the board directory that is not in the
                // list, other than one with the embedded suffix, is deleted from disk.
                if (key == 0)
                {
                    string tagValue = value;
                    string name = work.Name;
                    Coursewares coursewares = Coursewares.Deserialize(tagValue);
                    // Uses the same directory and root check as LoadCoursewares, so deletion
                    // happens only inside a directory that passes the root check.
                    string path = this.pathProvider.GetCoursewaresRootPath() + name + FileHelper.GetFilePathSeparatorChar().ToString();
                    if (this.IsWithinCoursewareRoot(path) && Directory.Exists(path))
                    {
                        List<string> offspringFiles = FileHelper.GetOffspringFiles(path);
                        foreach (string fileName in offspringFiles)
                        {
                            if (!coursewares.Contains(fileName) && !fileName.EndsWith(Resources.ResourceDecoder.ReadEmbeddedString(1282)))
                            {
                                FileHelper.DeleteFile(path + fileName);
                            }
                        }
                    }
                }
                else if (key == 1)
                {
                    // Key 1 holds the current file. Setting a different name through SetWorkName
                    // empties the set of members who had loaded the previous file.
                    CurrentCoursewareFileInfo currentCoursewareFileInfo = new CurrentCoursewareFileInfo(value);
                    WorkState.WorkTags workTags = (WorkState.WorkTags)work.NonSerializedTag;
                    workTags.SetWorkName(currentCoursewareFileInfo.FileNameOrUrl);
                }
            }
            catch (System.Exception)
            {
            }
            return;
        }
    }
}
