using ESBasic;

namespace SOLTADEX.Passive.WhiteBoard
{
    /// <summary>
    /// 显示课件转换为图片的进度的面板。
    /// </summary>
    public interface IImageConvertPanel
    {
        event CbGeneric Disposed;

        void SetVisiable(bool visible);

        void ShowTipMessage(string message, bool showProgress);

        void OnProgressChanged(int done, int total);

        void ShowMessageBox(string message);
    }
}
