/*
 * Holds plain data contracts that callers fill and pass between communication layers. They cover
 * sending a byte message to one user or to a list of users, a send chained to earlier messages
 * with record-posting settings, a CPU, memory and online-count snapshot, header and size limits, a
 * typed byte payload for the server, and a user ID paired with an address or a byte tag. No type
 * validates or transforms values. Constructors copy arguments into properties, and parameterless
 * constructors leave references null, numbers zero and flags false.
 */
using System;
using System.Collections.Generic;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Server.UserManagement;







namespace SOLTADEX.Communication.Platform.Core
{
    /// <summary>
    /// 将要传输的消息合约
    /// </summary>
    public class TransferedMessageContract
    {
        /// <summary>
        /// 消息
        /// </summary>
        public byte[] Msg
        {
            get;
            set;
        }

        /// <summary>
        /// 目标用户ID
        /// </summary>
        public string DestUserID
        {
            get;
            set;
        }

        public bool Post
        {
            get;
            set;
        }

        /// <summary>
        /// 如果发送的通道正忙且用户指定了ActionType是SendOrPostCallback，则回调
        /// </summary>
        public ActionTypeOnChannelIsBusy Action
        {
            get;
            set;
        }


        public TransferedMessageContract()
        {
        }

        /// <summary>
        /// Stores the reference to the byte array it is given, so later changes the caller makes to
        /// that array show up in the contract.
        /// </summary>
        public TransferedMessageContract(byte[] _msg, string dest, bool _post, ActionTypeOnChannelIsBusy ac)
        {
            this.Msg = _msg;
            this.DestUserID = dest;
            this.Post = _post;
            this.Action = ac;
        }
    }

    /// <summary>
    /// 将要传输的消息合约
    /// </summary>
    public class TransferedMessageContract2
    {
        /// <summary>
        /// 消息
        /// </summary>
        public byte[] Msg
        {
            get;
            set;
        }

        /// <summary>
        /// 目标用户ID列表
        /// </summary>
        public List<string> DestUserIDList
        {
            // Has the same shape as the single-target contract except that it carries a list of
            // user IDs. Nothing here rejects a null list, an empty list or duplicate IDs.
            get;
            set;
        }

        public bool Post
        {
            get;
            set;
        }

        /// <summary>
        /// 如果发送的通道正忙且用户指定了ActionType是SendOrPostCallback，则回调
        /// </summary>
        public ActionTypeOnChannelIsBusy Action
        {
            get;
            set;
        }


        public TransferedMessageContract2()
        {
        }

        public TransferedMessageContract2(byte[] _msg, List<string> dest, bool _post, ActionTypeOnChannelIsBusy ac)
        {
            this.Msg = _msg;
            // Keeps the caller's list instance rather than a copy, so adding or removing IDs after
            // construction changes the targets this contract carries.
            this.DestUserIDList = dest;
            this.Post = _post;
            this.Action = ac;
        }
    }

    /// <summary>
    /// 将要传输的消息合约
    /// </summary>
    public class TransferedDependentMessageContract
    {
        /// <summary>
        /// 消息
        /// </summary>
        public byte[] Msg
        {
            get;
            set;
        }

        /// <summary>
        /// 目标用户ID
        /// </summary>
        public string DestUserID
        {
            get;
            set;
        }

        /// <summary>
        /// 信息以记录形式进行存储的标记，标记有时效性
        /// </summary>
        public string Token4RecordPosting
        {
            get;
            set;
        }

        /// <summary>
        /// 当超出生命周期后要丢弃的信息条数
        /// </summary>
        public int DiscardPostingCount
        {
            // A plain int with no range check, so zero or negative values are stored unchanged.
            get;
            set;
        }

        public bool DependOnPre
        {
            get;
            set;
        }


        public TransferedDependentMessageContract()
        {
        }

        /// <summary>
        /// Assigns the five arguments in parameter order. The token and discard count are stored as
        /// given, and nothing here links them to the dependency flag.
        /// </summary>
        public TransferedDependentMessageContract(byte[] _msg, string dest, string _token4RecordPosting, int _discardPostingCount, bool _dependOnPre)
        {
            this.Msg = _msg;
            this.DestUserID = dest;
            this.Token4RecordPosting = _token4RecordPosting;
            this.DiscardPostingCount = _discardPostingCount;
            this.DependOnPre = _dependOnPre;
        }
    }

    /// <summary>
    /// 性能合约
    /// </summary>
    public class PerformanceContract
    {

        public float CpuUsage
        {
            get;
            set;
        }

        public float MemoryUsage
        {
            get;
            set;
        }

        public int OnlineCount
        {
            get;
            set;
        }

        public PerformanceContract()
        {
        }

        /// <summary>
        /// Stores CPU and memory usage without clamping or scaling, so the values keep whatever
        /// units the caller measured them in.
        /// </summary>
        public PerformanceContract(float _cpuUsage, float _memoryUsage, int _onlineCount)
        {
            this.CpuUsage = _cpuUsage;
            this.MemoryUsage = _memoryUsage;
            this.OnlineCount = _onlineCount;
        }
    }
    /// <summary>
    /// 关于消息大小及格式的信息
    /// </summary>
    [Serializable]
    public class AcmsBaseInfo
    {
        /// <summary>
        /// These backing fields are what serialization persists for this [Serializable] type. The
        /// properties only pass values through to them.
        /// </summary>
        int messageHeaderLen;
        int maxLenMsg;

        public AcmsBaseInfo()
        {
        }

        public AcmsBaseInfo(int headerLen, int maxLenMsg)
        {
            // Goes through the properties, which assign straight to the fields, so the effect is
            // the same as writing the fields directly.
            this.MessageHeaderLen = headerLen;
            this.MaxLengthOfMessage = maxLenMsg;
        }

        /// <summary>
        /// 传输的消息的头部的长度。 消息发送的格式是： 头部 + 真正的消息
        /// </summary>
        public int MessageHeaderLen
        {
            // Under the header-plus-message format, a header length of 8 with a 100-byte body
            // means 108 bytes are sent.
            get
            {
                return this.messageHeaderLen;
            }
            set
            {
                this.messageHeaderLen = value;
            }
        }

        /// <summary>
        /// 最大能发送的消息长度
        /// </summary>
        public int MaxLengthOfMessage
        {
            get
            {
                return this.maxLenMsg;
            }
            set
            {
                this.maxLenMsg = value;
            }
        }
    }

    /// <summary>
    /// 为兼容解决；通过此合约来与服务端通信。
    /// </summary>
    public class Information2ServerContract
    {
        /// <summary>
        /// An int type code whose meaning this contract does not fix. It and the byte payload are
        /// carried unchanged.
        /// </summary>
        public int InformationType
        {
            get;
            set;
        }

        public byte[] Info
        {
            get;
            set;
        }
    }

    /// <summary>
    /// 用户地址合约
    /// </summary>
    public class UserAddressContract
    {
        /// <summary>
        /// 用户id
        /// </summary>
        public string UserID
        {
            get;
            set;
        }

        /// <summary>
        /// 地址
        /// </summary>
        public P2PAddress Address
        {
            // Both properties start null and can be set independently of each other.
            get;
            set;
        }
    }

    /// <summary>
    /// 用户标签
    /// </summary>
    public class UserTagContract
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string UserID
        {
            get;
            set;
        }

        /// <summary>
        /// 标签
        /// </summary>
        public byte[] Tag
        {
            get;
            set;
        }
    }
}
