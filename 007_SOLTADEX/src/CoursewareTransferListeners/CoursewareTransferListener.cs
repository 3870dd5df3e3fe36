/*
 * Receives the serving side's reply to a failed download. A FileNotExistNotify body is decoded as
 * a UTF-8 file name and passed to every registered callback. SetTypes must be called before
 * CanHandle or HandleInformation.
 */
using System;
using System.Text;

using SOLTADEX.CoursewareTransfer;

using ESBasic;
using Handling;
namespace CoursewareTransferListeners
{
    /// <summary>
    /// 接收服务端发来的文件不存在通知，并通知回调
    /// </summary>
    internal class CoursewareTransferListener : ClientBase
    {
        #region  字段

        private CoursewareTransferTypes informationTypes;


        private CbGeneric<string> fileNotExistNotify = null;

        #endregion //end 字段


        #region  属性

        public CoursewareTransferTypes GetTypes()
        {
            return this.informationTypes;
        }

        public void SetTypes(CoursewareTransferTypes types)
        {
            this.informationTypes = types;
        }

        public void AddCallback(CbGeneric<string> callback)
        {
            this.fileNotExistNotify += callback;
        }

        public void RemoveCallback(CbGeneric<string> callback)
        {
            this.fileNotExistNotify -= callback;
        }


        #endregion //end 属性

       

        public bool CanHandle(int type)
        {
            return this.informationTypes.Contains(type);
        }

        /// <summary>
        /// Other message types are ignored, and when no callback is attached the decoded name is
        /// dropped.
        /// </summary>
        public void HandleInformation(string srcClientUid, int type1, byte[] content)
        {
            if (type1 == this.informationTypes.FileNotExistNotify)
            {
                string message = Encoding.UTF8.GetString(content);
                if (this.fileNotExistNotify != null)
                {
                    this.fileNotExistNotify(message);
                }
            }

        }

        /// <summary>
        /// Queries are never answered here; null comes back for every type.
        /// </summary>
        public byte[] HandleQuery(string srcClientUid, int informationType, byte[] body)
        {
            return null;
        }
    }
}
