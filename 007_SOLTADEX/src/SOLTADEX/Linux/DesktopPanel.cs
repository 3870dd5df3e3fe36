/*
 * Lays out a grid that fills the control and holds a scroll viewer whose content is a 2000 by 2000
 * DesktopInnerPanel. Outside design mode, both are then found by name, so the inner panel gets its
 * scroll viewer and GetInnerPanel can return it.
 */
namespace SOLTADEX.Linux
{
	[CPF.Design.DesignerLoadStyle("res://Cpf.SOLTADEX.Demos.Simplest/Stylesheet1.css")]
	public class DesktopPanel : CPF.Controls.Control
	{
		private CPF.Controls.ScrollViewer @__ScrollViewer1;
		private @DesktopInnerPanel @__DesktopInnerPanel1;
		
#pragma warning disable
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		protected override void InitializeComponent()
		{
			this.CommandContext = this;
			this.IsAntiAlias = true;
			this.Background = CPF.Drawing.Color.White;
			this.Size = CPF.SizeField.Fill;
			var isDesignMode = this.DesignMode;
			this.CommandContext = this;
			this.Children.Add(new CPF.Controls.Grid()
			{
				Size = CPF.SizeField.Fill,
				Background = CPF.Drawing.Color.Transparent,
				Children =
				{
					new CPF.Controls.ScrollViewer()
					{
						Size = CPF.SizeField.Fill,
						Name = "__ScrollViewer1",
						PresenterFor = this,
						Background = CPF.Drawing.Color.Transparent,
						Content = new DesktopInnerPanel{Width = 2000,Height = 2000,MarginLeft = 0,MarginTop = 0,Name = "__DesktopInnerPanel1",PresenterFor = this}
					}
				}
			});
			if (isDesignMode)
				return;
				
			FindElementByName();
		}
		
		/// <summary>
		/// 获取指定名字的可视化元素，可用于修改一些可视化属性，或者添加子可视元素
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		void FindElementByName()
		{
			__ScrollViewer1 = this.FindPresenterByName<CPF.Controls.ScrollViewer>("__ScrollViewer1");
			__DesktopInnerPanel1 = this.FindPresenterByName<DesktopInnerPanel>("__DesktopInnerPanel1");
			// Hands the inner panel its enclosing scroll viewer. The lookup names must match the
			// Name values set in InitializeComponent.
			__DesktopInnerPanel1.ContentScrollViewer = this.__ScrollViewer1;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
		internal @DesktopInnerPanel GetInnerPanel()
		{
			return this.__DesktopInnerPanel1;
		}
	}
}
