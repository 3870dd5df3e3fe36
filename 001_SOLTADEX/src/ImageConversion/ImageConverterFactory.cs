using System.Collections.Generic;
using SOLTADEX.Engine.WhiteBoard;

namespace ImageConversion
{
    /// <summary>
    /// 没有提供白板共享。
    /// </summary>
    internal class ImageConverterFactory : IImageConverterFactory
    {
        /// <summary>
        /// Whiteboard file conversion is not provided, so callers get null here.
        /// </summary>
        public IImageConverter CreateImageConverter(string filePath)
        {
            return null;
        }

        public bool SupportsFileType(string fileType)
        {
            return false;
        }

        public List<string> GetSupportedFileTypes()
        {
           // Returns null, not an empty list, so callers must check for null before enumerating.
           return null;
        }
    }
}
