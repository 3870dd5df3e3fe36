/*
 * Keeps a table of guest ids, each stamped with the local time it was added, for a channel that
 * reports itself as a whiteboard device; its data paths do nothing. AddGuest and RemoveGuest
 * change the sorted table and then rebuild a key list, and GetGuests hands out that list as is, so
 * it reflects the latest add or remove. Connect reports success for any password, IsFull is always
 * false, and SendData, FetchData, Reset and Dispose have empty bodies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ESBasic.Collections;
using ESBasic.Loggers;
using SOLTADEX.Contracts;
using SOLTADEX.Passive;
using SOLTADEX.Passive.Video;

namespace GuestManagement
{
    //多媒体转发器，只适用于白板服务器
    internal class GuestRegistry : UL1KLZqrQnCgw9HKwl2.DeviceChannel, IDisposable
    {
        /// <summary>
        /// Maps guest id to DateTime.Now at the moment AddGuest ran; the table's key order is the
        /// order GetGuests later returns.
        /// </summary>
        private SortedArray<string, DateTime> guests;                               //客人表

        /// <summary>
        /// Key list rebuilt after every add or remove; it stays null until one of those runs, so
        /// GetGuests returns null before the first change.
        /// </summary>
        private List<string> listForFuckNewContractCompatibility = null;
        private IAgileLogger logger;
        private bool isEnabled;

        /// <summary>
        /// Fixed value: this channel always identifies as a whiteboard device.
        /// </summary>
        public SOLTADEX.MultimediaDeviceType MultimediaDeviceType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return SOLTADEX.MultimediaDeviceType.WhiteBoard; }
        }

        public bool IsEnabled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.isEnabled; }
        }

        public bool IsFull
        {
            // No capacity limit is kept, so callers never see the registry as full.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetGuests()
        {
            return this.listForFuckNewContractCompatibility;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddGuest(string id)
        {
            this.guests.AddSafely(id, DateTime.Now);
            // Rebuilt after the table changes so the next GetGuests call includes the new guest.
            this.listForFuckNewContractCompatibility = this.guests.GetAllKeyList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsGuest(string id)
        {
            return this.guests.ContainsKey(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveGuest(string id)
        {
            this.guests.RemoveByKey(id);
            // Rebuilt so the removed guest no longer appears in GetGuests.
            this.listForFuckNewContractCompatibility = this.guests.GetAllKeyList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendData(string dataSource, int messageType, byte[] data)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] FetchData(string guest, int messageType, byte[] data)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearGuests()
        {
            this.guests.Clear();
            this.listForFuckNewContractCompatibility.Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConnectResponseContract Connect(string pwd)
        {
            // The pwd argument is not read; every call gets Succeed with a .NET machine type.
            return new ConnectResponseContract
            {
                Result = ConnectResult.Succeed,
                MachineType = MachineType.DotNET
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
        }
    }
}
