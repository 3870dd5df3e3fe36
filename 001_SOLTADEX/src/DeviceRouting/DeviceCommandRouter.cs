using SOLTADEX;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using System.Collections.Generic;

namespace DeviceRouting
{
    internal interface DeviceCommandRouter
    {
        ConnectResult HandleConnect(string p0, MultimediaDeviceType p1);

        void HandleDisconnect(string p0, MultimediaDeviceType p1);

        void HandleCommand(string p0, MultimediaDeviceType p1, int p2, byte[] p3);

        /// <summary>
        /// Returns bytes, unlike HandleCommand, which is void.
        /// </summary>
        byte[] HandleQuery(string p0, MultimediaDeviceType p1, int p2, byte[] p3);

        bool DeviceIsWorking(MultimediaDeviceType p0);

        List<string> GetGuests(MultimediaDeviceType p0);

        bool IsGuestPresent(string p0);

        /// <summary>
        /// Join and exit share one signature; swapping the calls compiles without error.
        /// </summary>
        void HandleJoinChatGroup(string p0, string p1, ChatType p2);

        void HandleExitChatGroup(string p0, string p1, ChatType p2);

        void HandleCustomMessage(string p0, string p1);
    }
}
