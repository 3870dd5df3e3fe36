/*
 * Image converter factory that supports no file type: it creates no converter, says no to every
 * extension and returns null for the type list. ImageConvertManager uses it when given no factory,
 * so Start then shows the unsupported-type message.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SOLTADEX.Engine.WhiteBoard;

namespace SOLTADEX.Passive.WhiteBoard
{
    public class EmptyImageConverterFactory : IImageConverterFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IImageConverter CreateImageConverter(string extendName)
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Support(string extendName)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> GetSupportedFileTypes()
        {
            return null;
        }
    }
}
