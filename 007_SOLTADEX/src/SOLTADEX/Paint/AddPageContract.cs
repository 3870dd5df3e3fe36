/*
 * Carries one Page to add as a new whiteboard; with the parameterless constructor, Page stays null
 * until set.
 */
using System;

namespace SOLTADEX.Paint
{
    /// <summary>
    /// 添加新白板
    /// </summary>
    [Serializable]
    public class AddPageContract
    {
        public AddPageContract()
        {
        }

        public AddPageContract(Page page)
        {
            this.page = page;
        }

        private Page page;

        public Page Page
        {
            get { return this.page; }
            set { this.page = value; }
        }
    }
}
