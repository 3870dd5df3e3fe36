/*
 * A reply contract holding a single DateTime, exposed through a plain read-write property.
 */
using System;

namespace SOLTADEX.Communication.Plus.Application.CustomizeInfo
{
    /// <summary>
    /// 回应获取时间的契约
    /// </summary>
    public class ResGetTimeContract
    {

        /// <summary>
        /// 时间
        /// </summary>
        private DateTime time;
        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }
    }
}
