namespace App.Transport;

/// <summary>
/// The outcome IDatagramHandler.SendTo returns; nothing in the tree names its values.
/// </summary>
internal enum SendResult
{
}
