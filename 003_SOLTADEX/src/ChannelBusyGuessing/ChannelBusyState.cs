namespace ChannelBusyGuessing
{
    /// <summary>
    /// How busy the server guesses the users' channels to be.
    /// </summary>
    internal class ChannelBusyState
    {
    }
}
