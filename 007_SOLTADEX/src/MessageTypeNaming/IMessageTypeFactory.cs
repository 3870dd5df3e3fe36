namespace MessageTypeNaming
{
    /// <summary>
    /// Gives the name a message type is known by.
    /// </summary>
    internal interface IMessageTypeFactory
    {
        string GetKeyName(int messageType);
    }
}
