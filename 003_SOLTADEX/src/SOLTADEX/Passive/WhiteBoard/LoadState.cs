namespace SOLTADEX.Passive.WhiteBoard
{
    /// <summary>
    /// Whether a whiteboard connector has its work.
    /// </summary>
    internal enum LoadState
    {
        None,
        Loading,
        Loaded
    }

    /// <summary>
    /// The courseware a whiteboard's page shows: its file in the group's courseware folder.
    /// </summary>
    internal class CoursewareInfo
    {
        public CoursewareInfo(string fileName)
        {
            this.FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
