namespace SOLTADEX.Platform
{
    /// <summary>
    /// The platform that the server registers its logged-on users with.
    /// </summary>
    internal interface IPlatformService
    {
        void Register(string userID, string platformID);

        void Unregister(string userID);
    }
}
