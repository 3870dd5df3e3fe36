/// <summary>
/// Where CoursewarePresenter stands with the shown courseware file (its StatusChanged event):
/// shown (or none), its page images being loaded, uploaded, downloading, being converted.
/// </summary>
internal enum ConnectionStatus
{
    ShowInLocal,
    ShowInServer,
    Uploaded,
    Downloading,
    Translating
}
