/*
 * Byte-sized message kinds with values 0 to 8, running from Text to Heartbeat.
 */
namespace App.Kinds
{
    internal enum MessageKind : byte
    {
        Text = 0,

        Binary = 1,

        Ping = 2,

        Data = 3,

        Ack = 4,

        Nack = 5,

        Error = 6,

        Close = 7,

        Heartbeat = 8
    }
}
