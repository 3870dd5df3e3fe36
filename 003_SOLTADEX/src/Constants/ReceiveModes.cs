/*
 * Two integer receive-mode constants: zero for off, one for on.
 */
namespace Constants
{
    internal static class ReceiveModes
    {
        public const int ModeOff = 0;
        public const int ModeOn = 1;
    }
}
