using System.Linq;
using SOLTADEX.Communication.Plus;
using SOLTADEX.Communication.Plus.Application;
using SOLTADEX.Communication.Plus.Application.CustomizeInfo;
using SOLTADEX.Communication.Plus.Common;
using SOLTADEX.HAL.DataTransfer;  
using ESBasic;
using ESPlus.DataTransfer;
using ESFramework;
using SOLTADEX.CoursewareTransfer;
using Core2;
using Contracts2;


namespace App.Transfer.Monitoring
{
    /// <summary>
    /// Handler for requesting course ware from server(temporary).
    /// </summary>
    internal class CoursewareQueryHandler : ClientBase, IInformationHandler
    {
        /// <summary>
        /// current coursewareTransferTypes
        /// </summary>
        public CoursewareTransferTypes QueryTypes
        {
            get;
            set;
        }

        /// <param name="informationType"></param>
        /// <returns></returns>
        public bool CanHandle(int informationType)
        {
            bool result = false;

            if (informationType == QueryTypes.ReqDirectoryInfo)
            {
                result = true;
            }

            return result;
        }

        #region INotifyCallback
        /// <summary>
        /// Call back event used to notify call back string
        /// </summary>
        public event CbGeneric<string> QueryCompleted;
        #endregion

        /// <param name="ipAddress"></param>
        /// <param name="informationType"></param>
        /// <param name="informationContent"></param>
        public void HandleInformation(string ipAddress, int informationType, byte[] informationContent)
        {
            //get client's request 
            GetDirectoryContract contract = (GetDirectoryContract)ContractSerializeHelper.DeserializeFromBytes(informationContent);

            #region Call back
            if (this.QueryCompleted != null)
            {
                string recvCBInfo = contract.MachineInfo;
                this.QueryCompleted(recvCBInfo);
            }
            #endregion
        }

        /// <summary>
        /// Request ware data from server
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="informationType"></param>
        /// <param name="informationContent"></param>
        /// <returns></returns>
        public byte[] HandleQuery(string ipAddress, int informationType, byte[] informationContent)
        {
            //create response message
            byte[] result = null;

            return result;
        }

    }
}
