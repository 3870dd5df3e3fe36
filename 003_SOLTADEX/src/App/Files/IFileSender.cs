/*
 * Sends a FilePackage to the user named by the destination user ID.
 */
using SOLTADEX.Communication.Plus.FileTransceiver;

namespace App.Files
{
    internal interface IFileSender
    {
        #region communication

        void SendFilePackage(string destUserID, FilePackage package);

        #endregion 
 
    }


}
