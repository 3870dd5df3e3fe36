/*
 * Holds an endpoint as a string address and an int port so it can be serialized, and builds the
 * System.Net IPEndPoint only when it is first read. Equality compares the stored address text and
 * port as values. The == and != operators handle null on either side before deferring to Equals.
 */
namespace SOLTADEX.Communication.Basic
{
    using System;
    using System.Net;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// 可以设计为值类型的IPE, 可序列化。
    /// 相应的IPEndPoint是不能反序列化的，也不能作为XML序列化对象的属性。
    /// </summary>
    [Serializable]
    public sealed class AgileIPE : System.IEquatable<AgileIPE>
    {
        /// <summary>
        /// Exposes the IP address as a string so that it can be serialized.
        /// An IPAddress object cannot be serialized.
        /// </summary>
        private string address;

        public string IPAddress
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return address; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                address = value;
                if (address != null)
                    address = address.Trim();
            }
        }

        private int port;

        public int Port
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return port; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { port = value; }
        }

        /// <summary>
        /// Built on the first IPEndPoint read and then kept; later changes to IPAddress or Port do
        /// not rebuild it.
        /// </summary>
        private IPEndPoint ipe;
        /// <summary>
        /// "IPAddress:Port".
        /// Use it for Socket.
        /// </summary>
        public IPEndPoint IPEndPoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (ipe == null)
                {
                    // IPAddress.Parse throws when address is null or is not a literal IP, such as
                    // a host name.
                    ipe = new IPEndPoint(System.Net.IPAddress.Parse(this.address), this.port);
                }
                return ipe;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format("{0}:{1}", this.address, this.port);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(AgileIPE other)
        {
            if ((object)other == null)
                return false;
            // Ordinal string comparison, so two differently written forms of the same address,
            // such as IPv6 with and without leading zeros, are unequal.
            return (address == other.address) && (port == other.port);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            AgileIPE agile = obj as AgileIPE;
            // The cast makes this use the overloaded ==, which tests null through ReferenceEquals
            // without recursing.
            return agile == (AgileIPE)null ? false : Equals(agile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(AgileIPE a, AgileIPE b)
        {
            // ReferenceEquals is used instead of == so these null checks do not call this operator
            // again.
            if (Object.ReferenceEquals(a, null))
            {
                if (Object.ReferenceEquals(b, null))
                {
                    return true;  //都是null
                }
                else
                {
                    return false;
                }
            }

            if (Object.ReferenceEquals(b, null))
            {
                return false;
            }
            return a.Equals(b);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(AgileIPE a, AgileIPE b)
        {
            return !(a == b);
        }
    }
}
