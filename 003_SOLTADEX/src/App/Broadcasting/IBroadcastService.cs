/*
 * Declares a group broadcast service: Broadcast sends typed data to a group, BroadcastReceived
 * delivers incoming broadcasts, and two flags control group notification.
 */
namespace App.Broadcasting;

using ESBasic;
using SOLTADEX.Communication.Basic;

internal interface IBroadcastService
{
    event CbGeneric<string, string, int, byte[]> BroadcastReceived;

    bool GroupNotifyEnabled { get; set; }

    bool UseGroupNotifyThread { get; set; }

    /// <summary>
    /// The action argument picks what happens when the channel is busy at send time.
    /// </summary>
    void Broadcast(string groupId, int informationType, byte[] data, ActionTypeOnChannelIsBusy action);
}
