using System;
using System.Runtime.CompilerServices;
using NetworkUtilities;


namespace AppInfo
{
    internal static class AppEnvironment
    {
        internal static string DeviceCode;
        internal static string ProductName;
        internal static string AppPath;
        internal static int SessionSeed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static AppEnvironment()
        {
            // Defaults are set before the try block so that any failure inside it leaves empty
            // strings and a zero seed rather than nulls.
            DeviceCode = "";
            ProductName = "";
            AppPath = "";
            SessionSeed = 0;
            try
            {
                Random r = new Random();
                // The upper bound is exclusive, so the seed falls in 1000000..4999999.
                SessionSeed = r.Next(1000000, 5000000);
                // A null result is retried once. If it is still null, DeviceCode stays null.
                DeviceCode = Win32NetTool.GetFirstLocalIPv4();

                if (DeviceCode == null)
                {
                    DeviceCode = Win32NetTool.GetFirstLocalIPv4();
                }
                AppPath = AppDomain.CurrentDomain.BaseDirectory + AppDomain.CurrentDomain.FriendlyName;
            }
            catch (Exception)
            { }
        }
    }
}
