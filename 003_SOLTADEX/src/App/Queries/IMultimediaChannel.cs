namespace App.Queries
{
    /// <summary>
    /// do the real DataTransceive Operation, such as IM,Email...
    /// </summary>
    internal interface IMultimediaChannel
    {
        /// <summary>
        /// Information calls return nothing; only HandleQuery returns reply bytes.
        /// </summary>
        void HandleInformation(string remoteAdrString, int commandType, byte[] data);
        byte[] HandleQuery(string remoteAdrString, int commandType, byte[] data);
    }
}
