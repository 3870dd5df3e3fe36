using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;

namespace SOLTADEX.Engine.Paint.Views
{
	/// <summary>
	/// 曲线视图。
	/// </summary>
    [Serializable]
	public class CurveView: BaseRectangleView
	{
		///<summary>
		///坐标点集。
		///</summary>
		private Point[] _PointList;
		
		/// <summary>
		/// 曲线的构成点。
		/// </summary>
		[Browsable(false)]
		public Point[] Points
		{
			get
			{
				return _PointList;
			}
			set
			{
				// Unlike the constructor, this setter keeps the caller's array without copying it.
				_PointList = value;
			}
		}
		

		/// <summary> 
		/// 构建具有相应属性的实例。 
		/// </summary> 
		/// <param name="_points">构成曲线的点。</param> 
		public CurveView(Point[] _points): base()
		{
			// The array is copied here, so later changes to the caller's array do not affect the
			// curve; a null array throws.
			_PointList = (Point[])_points.Clone();
		}


		/// <summary>
		/// 判断指定点是否落在曲线的构成点附近。
		/// </summary>
		public override bool Contains(System.Drawing.Point pt)
		{
			// Hit box of 10 by 10 pixels; for pt (100,100) it covers x and y 95 to 104, since the
			// right and bottom edges are excluded.
			Rectangle rect = new Rectangle(pt.X-5,pt.Y-5,10,10);
			foreach (Point point in _PointList)
			{
				if (rect.Contains(point))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 绘制视图。
		/// </summary>
		public override void Draw(System.Drawing.Graphics g)
		{
			g.DrawCurve(this.Pen,this._PointList);
		}
	

		/// <summary>
		/// 调整视图大小。
		/// </summary>
		public override void Resize(IResizeAction action, System.Drawing.Point endPt)
		{

		}

		///<summary> 
		///移动当前图形。 
		///</summary> 
		///<param name="deltX">横坐标增量。</param> 
		///<param name="deltY">纵坐标增量。</param> 
		public override void Move(int deltX, int deltY) 
		{ 
		} 
	}
}
