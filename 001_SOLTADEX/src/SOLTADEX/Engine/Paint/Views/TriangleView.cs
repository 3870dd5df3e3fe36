/*
 * A serializable triangle shape made of three points that can be hit-tested, moved, and reshaped
 * by dragging one corner. Move and Resize build a new point array and commit it only through the
 * Points setter, which also recomputes the cached bounds and the three handle rectangles. Those
 * caches are not serialized, so the Bounds and HotPoints getters rebuild them on first use.
 * HotPointTest turns a click on a handle into a SinglePointResizeAction carrying the corner index
 * that Resize replaces.
 */
using System;
using System.Collections.Generic;
using ESBasic.Geometry;
using System.Drawing;
using System.ComponentModel;
using HandleGeometry;

namespace SOLTADEX.Engine.Paint.Views
{
    /// <summary>
    ///TriangleView model
    /// </summary>
     [Serializable]
    public class TriangleView : BaseView
    {
        #region Field

        //Points
        private Point[] pts;
        //the HotPoint rects
        [NonSerialized]
        private Rectangle[] hotPoints; //the point rect for user to manipulate 

        //Bounds of the view
        [NonSerialized]
        private Rectangle bounds;

        #endregion

        #region Properties

        /// <summary>
        /// Contour points
        /// </summary>
        [Browsable(false)]
        public List<Point> Points
        {
            get 
            {
                 // Returns a copy, so editing the list leaves the shape unchanged; changes take
                 // effect only through the setter.
                 return new List<Point>(this.pts); 
            }
            set 
            {
                // Later code indexes 0 to 2, so at least three points are expected here.
                this.pts = value.ToArray();
                this.bounds = GeometryHelper.ComputeBounds(this.pts);
                this.hotPoints = ComputeHotPoints(this.pts);
            }
        }

        /// <summary>
        /// The point rect for user to manipulate 
        /// </summary>
       [Browsable(false)]
       public Rectangle[] HotPoints
       {
           get
           {
               // After deserialization the field is null, so the handles are rebuilt from pts on
               // first access.
               while (this.hotPoints == null)
               {
                   this.hotPoints = ComputeHotPoints(this.pts);
               }

               return this.hotPoints;
           }
       }

        /// <summary>
        /// Bounds of the points
        /// </summary>
       [Browsable(false)]
       public override Rectangle Bounds
       {
           get
           {
               // Rectangle.Empty marks bounds as not yet computed, which is also the value after
               // deserialization.
               if (this.bounds == Rectangle.Empty)
               {
                   this.bounds = GeometryHelper.ComputeBounds(this.pts);
               }

               return this.bounds;
           }
       }

        /// <summary>
        /// Center of the view
        /// </summary>
       public override Point Center
       {
           get
           {
               // This is the center of the bounding box, not the triangle's centroid, and it uses
               // integer division: bounds (10,20,31,41) give (25,40).
               return new Point(this.Bounds.X + this.Bounds.Width/2, this.Bounds.Y + this.Bounds.Height/2);
           }
       }

        #endregion

        #region Ctor

        /// <summary>
        /// Ctor
        /// </summary>
        public TriangleView()
        {

        }

        #endregion

        #region Help method

        private Rectangle[] ComputeHotPoints(Point[] pts)
        {
            Rectangle[] hotPts = new Rectangle[3];
            // Handles follow the order of pts, so HotPoints[i] belongs to pts[i], which
            // HotPointTest and Resize rely on.
            hotPts[0] = HandleRectangles.CreateHandleRectangle(pts[0]);
            hotPts[1] = HandleRectangles.CreateHandleRectangle(pts[1]);
            hotPts[2] = HandleRectangles.CreateHandleRectangle(pts[2]);

            return hotPts;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Check the Point
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override bool Contains(Point pt)
        {
            Triangle p = new Triangle(this.pts);
            return p.Contains(pt);
        }

        /// <summary>
        /// Move the view
        /// </summary>
        /// <param name="deltX"></param>
        /// <param name="deltY"></param>
        public override void Move(int deltX, int deltY)
        {
            // Point is a struct, so offsetting these copies leaves pts untouched if the move is
            // rejected.
            Point[] movedPts = new Point[3];
            movedPts[0] = pts[0] ;
            movedPts[1] = pts[1] ;
            movedPts[2] = pts[2] ;

            movedPts[0].Offset(deltX, deltY);
            movedPts[1].Offset(deltX, deltY);
            movedPts[2].Offset(deltX, deltY);

            // The whole move is dropped when any corner would leave the canvas; nothing is
            // clamped.
            if (this.CheckBoundary && this.canvasBoundary != null)
            {
                Rectangle boundary = this.canvasBoundary.Value;
                if (!boundary.Contains(movedPts[0]) || !boundary.Contains(movedPts[1]) || !boundary.Contains(movedPts[2]))
                {
                    return;
                }
            }

            // The setter refreshes the bounds and handles along with the points.
            this.Points = new List<Point>(movedPts);
        }

        /// <summary>
        /// Resize the view
        /// </summary>
        /// <param name="action"></param>
        /// <param name="ptNow"></param>
        public override void Resize(IResizeAction action, Point ptNow)
        {
            // Any other action type throws InvalidCastException.
            SinglePointResizeAction a = (SinglePointResizeAction)action;

            Point[] movePts = new Point[3];
            movePts[0] = pts[0];
            movePts[1] = pts[1];
            movePts[2] = pts[2];

            // Only the dragged corner takes the pointer position; the other two stay fixed.
            movePts[a.SinglePointIndex] = ptNow;

            if (this.CheckBoundary && this.canvasBoundary != null)
            {
                Rectangle boundary = this.canvasBoundary.Value;
                if (!boundary.Contains(movePts[0]) || !boundary.Contains(movePts[1]) || !boundary.Contains(movePts[2]))
                {
                    return;
                }
            }

            this.Points = new List<Point>(movePts);
        }

        /// <summary>
        /// Is point hit hot point
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public override IResizeAction HotPointTest(Point pt)
        {
            // Handles are tested in index order, so overlapping handles favor the lower index; a
            // miss returns null.
            if (HotPoints[0].Contains(pt))
                return new SinglePointResizeAction(this, 0);

            if (HotPoints[1].Contains(pt))
                return new SinglePointResizeAction(this, 1);

            if (HotPoints[2].Contains(pt))
                return new SinglePointResizeAction(this, 2);
            else
                return null;
        }

        #endregion
    }
}
