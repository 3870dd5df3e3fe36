using System.Collections.Generic;
using ESBasic;

namespace SOLTADEX.Engine.WhiteBoard
{

    /// <summary>
    /// Office转图片接口。
    /// </summary>
    public interface IImageConverter
    {
        /// <summary>
        /// 进度消息。p1为总数（最小为1），p2为当前转换的数（最小为0）。
        /// </summary>
        event CbGeneric<int, int> ProgressChanged;

        /// <summary>
        /// Raised after every page has been converted.
        /// </summary>
        event CbGeneric ConvertSucceed;

        /// <summary>
        /// The string gives the reason for failure.
        /// </summary>
        event CbGeneric<string> ConvertFailed;

        /// <summary>
        /// 开始转换指定的文档文件。
        /// </summary>
        void ConvertToImage(string originFilePath, string imageOutputDirPath);

        /// <summary>
        /// 立即终止转换。
        /// </summary>
        void Cancel();
    }

    /// <summary>
    /// 支持将某种格式文档转为图片的转换器工厂。
    /// </summary>
    public interface IImageConverterFactory
    {
        /// <summary>
        /// extendName is a file extension such as ".doc"; GetSupportedFileTypes lists which ones
        /// are valid.
        /// </summary>
        IImageConverter CreateImageConverter(string extendName);

        /// <summary>
        /// 支持的文档格式：.XXX。
        /// </summary>
        List<string> GetSupportedFileTypes();
    }

}
