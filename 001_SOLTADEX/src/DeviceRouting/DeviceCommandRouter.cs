using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using System.Collections.Generic;

namespace DeviceRouting
{
    internal interface DeviceCommandRouter
    {
        ConnectResult ConnectDevice(string p0, MultimediaDeviceType p1);

        void DisconnectDevice(string p0, MultimediaDeviceType p1);

        void SendDeviceData(string p0, MultimediaDeviceType p1, int p2, byte[] p3);

        /// <summary>
        /// Returns bytes, unlike SendDeviceData, which is void.
        /// </summary>
        byte[] ReceiveDeviceData(string p0, MultimediaDeviceType p1, int p2, byte[] p3);

        bool DeviceIsWorking(MultimediaDeviceType p0);

        List<string> GetGuests(MultimediaDeviceType p0);

        bool IsGuestPresent(string p0);

        /// <summary>
        /// Message and notice share one signature; swapping the calls compiles without error.
        /// </summary>
        void SendChatMessage(string p0, string p1, ChatType p2);

        void SendChatNotice(string p0, string p1, ChatType p2);

        void RemoveGuest(string p0, string p1);
    }
}
