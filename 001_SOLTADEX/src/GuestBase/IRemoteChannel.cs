/*
 * Declares a disposable channel for one device type to remote guests. It reports its connection
 * state, connects, disconnects and lists guests by ID, and sends or receives byte payloads tagged
 * with an integer information type.
 */
using System;
using System.Collections.Generic;
using SOLTADEX;

namespace GuestBase
{
    internal interface IRemoteChannel : IDisposable
    {
        MultimediaDeviceType MultimediaDeviceType { get; }

        bool IsConnected();

        bool IsAvailable();

        void RequestConnect(string guestID);

        void Disconnect(string guestID);

        bool IsGuestAllowed(string guestID);

        List<string> GetGuests();

        void SendData(string guestID, int informationType, byte[] data);

        byte[] ReceiveData(string guestID, int informationType, byte[] data);

        void Close();
    }
}
