/*
 * Pairs an untyped Target object with a System.Drawing size.
 */
namespace SOLTADEX.Passive
{
    using System.Drawing;

    public class SoltadexImage
    {
        public object Target { get; set; }

        public Size Size { get; set; }
    }
}
