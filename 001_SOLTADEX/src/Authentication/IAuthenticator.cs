namespace Authentication
{
    using System.Net;

    internal interface IAuthenticator
    {
        /// <summary>
        /// Returns true to accept, deciding from the caller's endpoint, the given kind and the
        /// message.
        /// </summary>
        bool Authenticate(IPEndPoint endPoint, yOMOSVQ8mbMRAQnMtMW.ccskMSQ2dCbS0oPTqL5 kind, ResponseModels.Message message);
    }
}
