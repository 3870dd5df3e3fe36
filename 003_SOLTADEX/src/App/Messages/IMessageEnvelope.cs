/*
 * Common header fields of a routed message: sender and destination user IDs, an integer message
 * type and ID, and a client type, all settable, plus cloning through ICloneable.
 */
using System;
using SOLTADEX.Communication.Basic;

namespace App.Messages
{
    internal interface IMessageEnvelope: ICloneable
    {
        string UserID
        {
            get;
            set;
        }

        string DestUserID
        {
            get;
            set;
        }

        int MessageType
        {
            get;
            set;
        }

        int MessageID
        {
            get;
            set;
        }

        /// <summary>
        /// 通讯客户端（程序的实现者）并未使用.为服务器留的接口
        /// </summary>
        ClientType ClientType
        {
            get;
            set;
        }
    }
}
