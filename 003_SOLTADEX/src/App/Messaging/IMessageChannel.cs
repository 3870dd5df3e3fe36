/*
 * Declares a message channel engine unit: set the listening port, initialize with a user and port,
 * then open channels, send messages, report transfer progress and change user status.
 */
namespace App.Messaging;

using App.Core;
using App.Channels;
using App.Messages;
using App.Status;

internal interface IMessageChannel : IEngineUnit
{
    /// <summary>
    /// ListenPort and SetListenPort act as the getter and setter pair for the listening port.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    int ListenPort();

    [System.Runtime.CompilerServices.SpecialName]
    void SetListenPort(int port);

    void Initialize(string userId, int port);

    ChannelHandle OpenChannel(string channelId);

    System.Collections.Generic.List<string> ListMessages(string channelId);

    void SendMessage(string sourceId, string destId, bool isGroup, ulong messageId, System.DateTime sendTime, string text, MessageKind kind, string tag);

    void ReportTransfer(string transferId, ulong transferred, string peerId, ulong total);

    void ChangeStatus(string userId, UserStatus status, string note);

    /// <summary>
    /// Returns the width and height for the given id through the out parameters.
    /// </summary>
    void GetSize(string id, out int width, out int height);

    void Refresh();

    void RemoveItem(string id);

    void CancelRequest(string id);
}
