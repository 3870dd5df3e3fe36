using System.Windows.Forms;

using SOLTADEX.Engine.Paint.Application;

namespace SOLTADEX.Tools
{
    /// <summary>
    /// 空操作类。
    /// </summary>
    public class RegionSelecter:SOLTADEX.Engine.Paint.Application.RegionSelecter
    {
        
		/// <summary>
		///缺省构造函数。
		/// </summary>
		public RegionSelecter() 
		{
			//
			// Windows.Forms 类撰写设计器支持所必需的
			//
			InitializeComponent();
		}

	    /// <summary>
	    /// "构建具有相应属性的实例"
	    /// </summary>
	    /// <param name="container"></param>
	    public RegionSelecter(System.ComponentModel.IContainer container) 
	    {
		    //
		    // Windows.Forms 类撰写设计器支持所必需的
		    //
		    container.Add(this);
		    // The selector has already been added to container, which will dispose it with the
		    // container; a null container throws before this call runs.
		    InitializeComponent();
	    }

    }
}
