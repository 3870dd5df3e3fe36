/*
 * Carries one Page as a serializable message that announces a newly added page, holding only the
 * value passed in or assigned later.
 */
using System;
using ESBasic;
using SOLTADEX.Communication;
using SOLTADEX.Communication.Basic;
using SOLTADEX.Communication.Basic.Engine;
using SOLTADEX.Engine.Paint.Views;
using SOLTADEX.Communication.Basic.Engine.ContractStyle.Stream;

namespace SOLTADEX.Engine.Paint.Messages
{
    /// <summary>
    /// 添加Page请求
    /// </summary>
    [Serializable]
    public class AddPageContract : BaseSerializeContract
    {
        /// <summary>
        /// Leaves Page null until it is assigned through the property.
        /// </summary>
        public AddPageContract()
        {
        }

        public AddPageContract(Page _page)
        {
            this.Page = _page;
        }

        /// <summary>
        /// 新添加的Page
        /// </summary>
        public Page Page { get; set; }
    }
}
