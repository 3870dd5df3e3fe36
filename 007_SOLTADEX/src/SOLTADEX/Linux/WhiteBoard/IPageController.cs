using ESBasic;

namespace SOLTADEX.Linux.WhiteBoard
{
    /// <summary>
    /// 翻页控制：课件或白板的当前页和总页数。
    /// </summary>
    public interface IPageController
    {
        event CbGeneric CurrentPageIndexChanged;

        event CbGeneric PageCountChanged;

        int PageCount { get; }

        int CurrentPageIndex { get; set; }
    }
}
