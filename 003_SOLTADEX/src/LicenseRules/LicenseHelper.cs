/*
 * Holds license-related defaults and the check that stops restricted licenses after their expiry
 * date.
 */
using System;

namespace LicenseRules
{
    internal class LicenseHelper
    {
        /// <summary>
        /// A mutable static, not a constant, so other code can change the limit at run time.
        /// </summary>
        internal static int MaxLicensedUsers = 15;
        
         internal static SOLTADEX.Authorization CreateDefaultAuthorization()
        {
            SOLTADEX.Authorization a = new SOLTADEX.Authorization();
            a.Camera = true;
            a.Microphone = true;
            a.RemoteDesktop = true;
            a.WhiteBoard = true;
            return a;
        }

        internal static bool IsRestrictedUser()
        {
            // True when the validator's license code exactly equals either of two fixed codes.
            return Licensing.Core.LicenseValidator.GetInstance().LicenseCode == ResourceStrings.ev("RgByAGUAZQBVAHMAZQByAA==") || Licensing.Core.LicenseValidator.GetInstance().LicenseCode == ResourceStrings.ev("TwBNAEMAUwBUAGUAcwB0AGUAcgA=");
        }

        /// <summary>
        /// Check up the time limit of a restricted user.
        /// </summary>
        internal static void CheckExpiration()
        {
            // Short-circuits: the date is compared with local time only for licenses that both
            // have an expiry and are restricted, and an exception is thrown once that date has
            // passed.
            if (Licensing.Core.LicenseValidator.GetInstance().HasExpiry && IsRestrictedUser() && DateTime.Now > Licensing.Core.LicenseValidator.GetInstance().ExpiryDate)
            {
                throw (new Exception(ResourceStrings.ev("TwBNAEMAUwAgAEUAeABwAGkAcgBlAGQAIQA=")));
            }
        }

    }
}
