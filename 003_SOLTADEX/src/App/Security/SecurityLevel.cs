using System;
using ESBasic;

namespace App.Security
{
    /// <summary>
    /// Session 标记在包上，并按发出顺序顺序写入Server的SessionCache.
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.ComVisible(false)]
    internal enum SecurityLevel
    {
        /// <summary>
        /// Session不需要存储.
        /// </summary>
        Low,

        /// <summary>
        /// Session需要存储.
        /// </summary>
        High
    }


}
