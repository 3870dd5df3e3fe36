using System.Xml.Serialization;

namespace SOLTADEX.Engine.Paint.Messages
{
	/// <summary>
	///“调整图元Z序消息体”类。
	/// </summary>
	public class ChangeLevelContract
	{
		/// <summary> 
		/// 构建具有相应属性的实例。 
		/// </summary> 
		public ChangeLevelContract( )
		{
		}

		/// <summary>
		/// 构建具有相应属性的实例。
		/// </summary>
		/// <param name="_pageID">文档编号。</param>
		/// <param name="_viewID">视图编号。</param>
		public ChangeLevelContract(int _pageID,string _viewID)
		{
			// Values are stored without validation; the parameterless constructor leaves PageID 0
			// and ViewID null.
			this.PageID = _pageID;
			this.ViewID = _viewID;
		}


        /// <summary>
        /// 文档编号。
        /// </summary>
        public int PageID
        {
            get;
            set;
        }
		/// <summary>
		/// 视图编号。
		/// </summary>
		public string ViewID
		{
			get;
			set;
		}
	}
}
