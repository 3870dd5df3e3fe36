    /*
     * Carries a laser pointer position change: the nullable-point constructor sets Closed when no
     * point is given and otherwise copies the point into Position.
     */
    namespace SOLTADEX.Paint.Messages
    {
        using System.Drawing;

        /// <summary>
        /// 激光笔移动的位置变了。
        /// </summary>
        public class LaserPointerPositionChangedContract
        {
            public LaserPointerPositionChangedContract()
            {
            }
            /// <summary>
            /// A null pos leaves Position at its default (0,0), so readers should check Closed
            /// before using Position.
            /// </summary>
            public LaserPointerPositionChangedContract(Point? pos)
            {
                this.Closed = !pos.HasValue;
                if (pos.HasValue)
                {
                    this.Position = pos.Value;
                }
            }

            
            public Point Position
            {
                get;
                set;
            }

            public bool Closed
            {
                get;
                set;
            }
        }
    }
