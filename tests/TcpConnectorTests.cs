using System.Net;
using System.Net.Sockets;
using Xunit;

namespace SOLTADEX.Tests
{
    public class TcpConnectorTests
    {
        [Fact]
        public void TcpConnector_WithoutALocalEndPoint_StoresTheOneTheSystemBound()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                using (TcpTransport.TcpConnector connector = new TcpTransport.TcpConnector("127.0.0.1", port))
                {
                    connector.SendBufferSize = 8192;
                    connector.ReceiveBufferSize = 8192;
                    using (NetworkStream stream = connector.OpenStream())
                    using (TcpClient accepted = listener.AcceptTcpClient())
                    {
                        Assert.Equal(((IPEndPoint)accepted.Client.RemoteEndPoint).Port, connector.LocalPort);
                        Assert.Equal("127.0.0.1", connector.LocalAddress);
                    }
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void TcpConnector_TakesOnlyAnAddressThatStartsWithAPrivateRangeForAPrivateOne()
        {
            // A private address is connected to as it is; any other host is looked up first.
            Assert.True(NetworkUtilities.Win32NetTool.MatchesPattern("192.168.1.5"));
            Assert.False(NetworkUtilities.Win32NetTool.MatchesPattern("8.8.192.168"));
        }
    }
}
