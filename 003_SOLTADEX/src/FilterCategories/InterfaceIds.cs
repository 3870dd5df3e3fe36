/*
 * Holds five fixed category GUIDs as static readonly fields, each parsed from its string once when
 * the class is first initialized.
 */
using System;
using System.Runtime.InteropServices;

namespace FilterCategories
{
    /// <summary>
    /// ComVisible(false) keeps this internal helper out of COM type exposure.
    /// </summary>
    [ComVisible(false)]
    internal static class InterfaceIds
    {
        public static readonly Guid AudioInputDevice = new Guid("33D9A762-90C8-11D0-BD43-00A0C911CE86");
        public static readonly Guid AudioRenderer = new Guid("E0F158E1-CB04-11D0-BD4E-00A0C911CE86");
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
        public static readonly Guid VideoCompressor = new Guid("33D9A760-90C8-11D0-BD43-00A0C911CE86");
        public static readonly Guid AudioCompressor = new Guid("33D9A761-90C8-11D0-BD43-00A0C911CE86");
    }
}
