/// <summary>
/// The kind of call a CallTracker counts; RequestProxy names each kind as it begins a call.
/// </summary>
internal enum OperationKind
{
    Information,
    Query,
    Verification,
    FileList,
    FolderList
}
