namespace PushServices
{
    /// <summary>
    /// Takes the message types that are to be pushed to the server.
    /// </summary>
    internal interface IPushKeyTarget
    {
        void RegisterPushKey(int key);
    }
}
