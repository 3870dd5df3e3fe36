namespace Storage2
{
    /// <summary>
    /// Where the coursewares are kept: each whiteboard's files lie in a folder named after it
    /// under this root.
    /// </summary>
    internal interface PathProvider
    {
        string GetCoursewaresRootPath();
    }
}
