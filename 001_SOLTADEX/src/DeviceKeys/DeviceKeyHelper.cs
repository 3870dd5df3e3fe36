/*
 * Builds device keys of the form "guestID#typeNumber" and recovers the guest ID from them.
 */
using System;

using SOLTADEX;

namespace DeviceKeys
{
    internal static class DeviceKeyHelper
    {
        public static string BuildDeviceKey(string guestID, MultimediaDeviceType deviceType)
        {
            return string.Format("{0}#{1}", guestID, (int)deviceType);  
        }

        public static string GetDeviceId(string deviceKey)
        {
            // Cutting at the last '#' keeps IDs that contain '#' intact, so "a#b#2" gives "a#b".
            int index = deviceKey.LastIndexOf('#');
            return deviceKey.Substring(0, index);
        }  
    }
}
