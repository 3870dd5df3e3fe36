namespace App.Canvas
{
    /// <summary>
    /// The menu entry of the canvas page's menus (and of the courseware menus built on them).
    /// </summary>
    internal class AppMenuItem : CPF.Controls.MenuItem
    {
    }
}
