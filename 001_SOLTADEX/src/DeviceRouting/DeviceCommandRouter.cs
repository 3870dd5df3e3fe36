using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using System.Collections.Generic;

namespace DeviceRouting
{
    internal interface DeviceCommandRouter
    {
        ConnectResult RequestDeviceConnect(string p0, MultimediaDeviceType p1);

        void DisconnectGuestFromDevice(string p0, MultimediaDeviceType p1);

        void SendMediaData(string p0, MultimediaDeviceType p1, int p2, byte[] p3);

        /// <summary>
        /// Returns bytes, unlike SendMediaData, which is void.
        /// </summary>
        byte[] ReceiveMediaData(string p0, MultimediaDeviceType p1, int p2, byte[] p3);

        bool DeviceIsWorking(MultimediaDeviceType p0);

        List<string> GetGuests(MultimediaDeviceType p0);

        bool HasGuest(string p0);

        /// <summary>
        /// A join and an exit share one signature; swapping the calls compiles without error.
        /// </summary>
        void StartChatGroup(string p0, string p1, ChatType p2);

        void EnterChatGroup(string p0, string p1, ChatType p2);

        void RaiseChatMessage(string p0, string p1);
    }
}
