/*
 * Callback shapes for the paint layer. Most carry the page ID first, then a view, a view ID, view
 * IDs, views or change data. CbPage carries a page and a toNetwork flag.
 */
using System.Collections.Generic;
using System.Drawing;

namespace SOLTADEX.Paint
{
    public delegate void CbInt(int index);

    public delegate void CbPage(Page page, bool toNetwork);

    public delegate void CbView(int pageID, IView view);

    public delegate void CbViewID(int pageID, string viewID);

    public delegate void CbViewIDs(int pageID, ICollection<string> viewIDs);

    public delegate void CbViewResized(int pageID, IResizeAction action, Point endPt);

    public delegate void CbViewRotated(int pageID, string viewID, RotateAngle angle);

    public delegate void CbViews(int pageID, ICollection<IView> views);

    public delegate void CbViewsMoved(int pageID, List<string> views, int deltX, int deltY);
}
