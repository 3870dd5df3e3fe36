/*
 * Computes the square hit area for a handle centred on a point.
 */
namespace Handles
{
   using SOLTADEX.Passive;
   
   
   internal class GripGeometry
   {
      public static readonly int HandleRadius = 3;
      
      public static System.Drawing.Rectangle GetHandleBounds(System.Drawing.Point a)
      {
         // With radius 3, point (10,10) gives x=7, y=7, width 6, height 6.
         return new System.Drawing.Rectangle(a.X - HandleRadius, a.Y - HandleRadius, (HandleRadius * 2), (HandleRadius * 2));
      }
   }
}
