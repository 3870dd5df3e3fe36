/*
 * A DrawingShape subclass whose OnPaint override draws nothing, so painting through it outputs
 * nothing.
 */
using SOLTADEX.Passive;
using DrawingShapes;

namespace ShapeHooks
{
    internal class CustomShapePainter : DrawingShape
    {
        #region IView 成员        

        public override void OnPaint(ISysRender render)
        {
                
        }
        #endregion

    }
}
