using CPF.Input;

namespace SOLTADEX.Linux
{
    /// <summary>
    /// Turns CPF keys into the Windows virtual-key codes the whiteboard and the remote desktop
    /// read (46 Delete, 27 Escape, 65 A...).
    /// </summary>
    public static class KeyCodeConverter
    {
        /// <summary>
        /// CPF numbers its keys with the virtual-key codes, so the code is the key's number.
        /// </summary>
        public static int ToKeyCode(Keys key)
        {
            return (int)key;
        }
    }
}
