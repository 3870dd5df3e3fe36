/*
 * Ellipse view that reuses the rectangle view's bounds and styling and draws an outlined, filled
 * ellipse inside that rectangle.
 */
namespace SOLTADEX.Paint
{
   using SOLTADEX.Passive;
   
   using System;
   
   
   [Serializable()]
   public class EllipseView : BaseRectangleView
   {
      
      public override ViewType ViewType
      {
         get
         {
            return ViewType.Ellipse;
         }
      }
      
      #region Constructors
      public EllipseView() :
         base()
      {
      }
      
      public EllipseView(System.Drawing.Rectangle rect) :
         base(rect, false)
      {
      }
      #endregion
      
      public override void Draw(SOLTADEX.Passive.ISysRender g)
      {
         g.DrawEllipse(this.LineColor, this.Rectangle, this.LineWidth, this.LineDash);
         
         // The fill comes after the outline, so it is painted over it.
         g.FillEllipse(this.FilledColor, this.Rectangle);
         
         // Drawn last so the selection boundary sits on top.
         this.DrawBoundaryOnSelected(g);
      }
   }
}
