using System.Collections.Generic;
using System.Net;
using ESBasic;
using SOLTADEX.Communication.Basic.Server;
using SOLTADEX.Packets.Sudp.Enterprise;

/// <summary>
/// The users logged on to the server, and where each is.
/// </summary>
internal interface IUserManager
{
    /// <summary>
    /// Null when the user is not online.
    /// </summary>
    IPEndPoint GetUserIpe(string userID);

    List<string> GetAllUsers();

    bool IsUserOnLine(string userID);

    RelogonModeInEnterprise RelogonMode { get; }

    event CbGeneric<UserModel.UserInfo> SomeOneBeingPushedOut;

    event CbGeneric<UserModel.UserInfo, DisconnectedType> SomeOneDisconnected;
}
