using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Packets
{
    class PacketHeader
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
         private int _sequence;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
         private int _kind;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
         private int _flags;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
         private int _token;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
         private int _checksum;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetSequence()
        {
            return _sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetSequence( int  value )
        {
            _sequence = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetKind()
        {
            return _kind;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetKind( int  value )
        {
            _kind = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetFlags()
        {
            return _flags;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetFlags( int  value )
        {
            _flags = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetToken()
        {
            return _token;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetToken( int  value )
        {
            _token = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetChecksum()
        {
            return _checksum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetChecksum( int  value )
        {
            _checksum = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] ToBytes()
        {
            // The header is 24 bytes: six 4-byte ints, with the length prefix first and five
            // fields after it.
            var data = new byte[24];

            // The length prefix counts only the bytes after itself, so it is always 24 - 4 = 20.
            var len = System.BitConverter.GetBytes(data.Length - 4);
            // BitConverter uses the host's byte order, so the byte form is only the same across
            // machines with matching endianness.
            var t1 = System.BitConverter.GetBytes(GetSequence());
            var t2 = System.BitConverter.GetBytes(GetKind());
            var t3 = System.BitConverter.GetBytes(GetFlags());
            var t4 = System.BitConverter.GetBytes(GetToken());
            var t5 = System.BitConverter.GetBytes(GetChecksum());

            // The offsets 0, 4, 8, 12, 16 and 20 fix the layout: length, sequence, kind, flags,
            // token, checksum. Reordering these copies changes the format.
            System.Buffer.BlockCopy(len, 0, data, 0, 4);
            System.Buffer.BlockCopy(t1, 0, data, 4, 4);
            System.Buffer.BlockCopy(t2, 0, data, 8, 4);
            System.Buffer.BlockCopy(t3, 0, data, 12, 4);
            System.Buffer.BlockCopy(t4, 0, data, 16, 4);
            System.Buffer.BlockCopy(t5, 0, data, 20, 4);
            return data;
        }
    }
}
