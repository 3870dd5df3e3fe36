/*
 * Supplies a lazily created fixed ushort array and a label loaded from resources.
 */
using System;
using App.Localization;

namespace Tables
{
    internal static class Crc16Table
    {
        private static ushort[] table;

        public static ushort[] Table()
        {
            // Built on first call; later calls return the same array instance, so a caller's
            // changes are seen by all later callers.
            if (table == null)
            {
                ushort[] values =
                {
                    (ushort)296, (ushort)576, (ushort)1492, (ushort)1500, (ushort)4352, (ushort)4464, (ushort)17914,
                    ushort.MaxValue
                };
                table = values;
            }

            return table;
        }

        public static String GetLabel()
        {
            return ResourceStringLoader.LoadResourceString(48790);
        }
    }
}
