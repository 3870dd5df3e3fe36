/*
 * Enumerates stages numbered 0 to 6, ending in Complete or Failed.
 */
namespace App.Stages
{
    internal enum UdpSessionCloseArgs
    {
        Header = 0,

        Body = 1,

        Trailer = 2,

        Payload = 3,

        Acknowledge = 4,

        Complete = 5,

        Failed = 6
    }
}
