/*
 * Accepts every extension through Support, yet returns null for both the converter and the
 * supported-type list.
 */
using System.Collections.Generic;
using System.Windows;

namespace SOLTADEX.Passive.WhiteBoard
{
    public class EmptyImageConverterFactory : IImageConverterFactory
    {
        public IImageConverter CreateImageConverter(string extendName)
        {
            // Returns null for every extension, including ones Support accepted.
            return null;
        }

        public bool Support(string extendName)
        {
            return true;
        }

        public List<string> GetSupportedFileTypes()
        {
            return null;
        }
    }
}
