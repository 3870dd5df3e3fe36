using System.Collections.Generic;

namespace SOLTADEX.Service4Web
{
    /// <summary>
    /// 白板中：View改变位置、大小、旋转等等。 -- 一对多
    /// </summary>
    public class WhiteBoardViewChangedPassiveContract : IBaseContract
    {
        /// <summary>
        /// Several views may change in one message; unlike the other contracts, no OwnerID is
        /// carried.
        /// </summary>
        public List<string> ViewIDs { get; set; }

        /// <summary>
        /// 白板的页码
        /// </summary>
        public int PageID { get; set; }
    }
}
