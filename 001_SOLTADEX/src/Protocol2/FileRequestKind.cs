namespace Protocol2
{
    /// <summary>
    /// What a file offer asks of the receiver. A transfer here always starts from the file's first byte.
    /// </summary>
    internal enum FileRequestKind
    {
        New = 0
    }
}
