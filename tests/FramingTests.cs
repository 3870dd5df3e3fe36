using System.Text;
using Packets2;
using Xunit;

namespace SOLTADEX.Tests
{
    public class FramingTests
    {
        [Fact]
        public void Packet_Parse_UnmasksAWholeFrame_AndWaitsForMoreBytesOnAPartOne()
        {
            byte[] key = { 1, 2, 3, 4 };
            byte[] text = Encoding.UTF8.GetBytes("Hi");
            byte[] frame = { 0x81, 0x82, 1, 2, 3, 4, (byte)(text[0] ^ key[0]), (byte)(text[1] ^ key[1]), 0x81 };

            int used;
            Packet packet = Packet.Parse(frame, frame.Length, out used);
            Assert.Equal("Hi", Encoding.UTF8.GetString(packet.Content));
            Assert.Equal(8, used);
            Assert.Equal(1, packet.Header.GetOpcode());
            Assert.True(packet.Header.GetFin());

            Assert.Null(Packet.Parse(frame, 7, out used));
            Assert.Equal(0, used);
        }
    }
}
