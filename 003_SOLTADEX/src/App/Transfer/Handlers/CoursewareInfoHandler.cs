/*
 * Serves courseware file download requests from clients. CanHandle accepts only the download id
 * held in TransferTypes. HandleInformation deserializes a DownloadFileContract and passes its
 * relative path through StartDownload to FileTransfer.DownloadFileFromMpf, along with the server
 * address from ServerConfigurationInfo. Progress messages return through OnTransferCallback and
 * are raised to subscribers as InformationReceived strings. The constructor makes sure a local
 * root folder exists, and TransferTypes and ChannelName must be set before any request is handled.
 */
using System;
using SOLTADEX.Communication.Plus;
using SOLTADEX.Communication.Plus.Application;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
using SOLTADEX.Communication.Plus.Common;
using SOLTADEX.HAL.DataTransfer;  
using ESBasic;
using SOLTADEX.Passive;
using System.IO;
using ESPlus.DataTransfer;
using ESFramework;
using SOLTADEX.CoursewareTransfer;
using Core2;
using Contracts2;

namespace App.Transfer.Handlers
{
    /// <summary>
    /// Handles course ware transfer.
    /// </summary>
    internal class CoursewareInfoHandler : ClientBase, IInformationHandler
    {
        private string currentRootDir;

        /// <summary>
        /// current coursewareTransferTypes
        /// </summary>
        public CoursewareTransferTypes TransferTypes
        {
            get;
            set;
        }

        public string ChannelName
        {
            get;
            set;
        }

        #region INotifyCallback
        /// <summary>
        /// Call back event used to notify call back string
        /// </summary>
        public event CbGeneric<string> InformationReceived;
        #endregion

        /// <param name="_rootDir"></param>
        public CoursewareInfoHandler(string _rootDir)
        {
            currentRootDir = _rootDir;
            // The path is joined by plain concatenation, so the result depends on BaseDirectory
            // ending in a separator: "C:\App\" plus "Courseware" gives "C:\App\Courseware".
            currentRootDir = AppDomain.CurrentDomain.BaseDirectory + currentRootDir;
            // CreateDirectory also builds any missing parent folders, so a nested relative root
            // works on the first run.
            if (!Directory.Exists(currentRootDir))
            {
                Directory.CreateDirectory(currentRootDir);
            }
        }

        public void SubmitRequest(ChannelChange change)
        {
        }

        /// <summary>
        /// Fires call back information.
        /// </summary>
        /// <param name="message"></param>
        private void OnTransferCallback(ConnectionArgs message)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if (InformationReceived != null)
            {
                // Concatenating with an empty string turns a null Content into "" rather than
                // passing null to listeners.
                InformationReceived(""+message.Content);
            }
        }

        private void StartDownload(string ipAddress, string msgId, string msgTime, ulong fileSize, FileChunkInfo directoryFile, string remoteServicePath)
        {
            string remoteServicePath_FileName = remoteServicePath;
            // The client-side root handed to the download is TransferTypes.MpfRootDir, not the
            // folder prepared in the constructor.
            string clientRelativeRootDir = TransferTypes.MpfRootDir;

            string ip=ServerConfigurationInfo.MpfStationServiceIP;
            // Both the internal callback and the current InformationReceived delegate are passed,
            // so listeners subscribed after this call are not included in that delegate.
            FileTransfer.DownloadFileFromMpf(ipAddress, msgId, msgTime, fileSize, directoryFile, remoteServicePath_FileName, clientRelativeRootDir, ip, OnTransferCallback, this.InformationReceived);
        }

        /// <param name="informationType"></param>
        /// <returns></returns>
        public bool CanHandle(int informationType)
        {
            bool result = false;

            // TransferTypes must be assigned first, or this throws NullReferenceException; with
            // default types, only -298 matches.
            if (informationType == TransferTypes.DownloadFiles)
            {
                result = true;
            }

            return result;
        }

        /// <param name="ipAddress"></param>
        /// <param name="informationType"></param>
        /// <param name="informationContent"></param>
        public void HandleInformation(string ipAddress, int informationType, byte[] informationContent)
        {
            //get client's request 
            DownloadFileContract info = (DownloadFileContract)ContractSerializeHelper.DeserializeFromBytes(informationContent);
            ulong fileSize = 10000;
            // ChannelName is sent as the message id and must be non-null, since ToString is called
            // on it.
            StartDownload(ipAddress, this.ChannelName.ToString(), "2015-12-11 18:11:11",
                fileSize, null, info.FileRelativePath);
        }

        /// <param name="ipAddress"></param>
        /// <param name="informationType"></param>
        /// <param name="informationContent"></param>
        /// <returns></returns>
        public byte[] HandleQuery(string ipAddress, int informationType, byte[] informationContent)
        {
            return null;
        }

    }
}
