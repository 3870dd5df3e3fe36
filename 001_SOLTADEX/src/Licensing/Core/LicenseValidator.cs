namespace Licensing.Core
{
    using System;

    /// <summary>
    /// The licence installed on this machine. No licence is installed here: there is no licence
    /// code, and an expiry is set that has long passed.
    /// </summary>
    internal class LicenseValidator
    {
        private static LicenseValidator instance = new LicenseValidator();

        public static LicenseValidator GetInstance()
        {
            return instance;
        }

        public string LicenseCode
        {
            get { return null; }
        }

        public bool HasExpiry
        {
            get { return true; }
        }

        public DateTime ExpiryDate
        {
            get { return DateTime.MinValue; }
        }

        public string GetStatusMessage()
        {
            return "No licence is installed on this machine.";
        }
    }
}
