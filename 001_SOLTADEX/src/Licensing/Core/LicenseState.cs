namespace Licensing.Core
{
    /// <summary>
    /// Whether the library may run: only with a licence code that has not expired.
    /// </summary>
    internal static class LicenseState
    {
        public static bool IsValid
        {
            get
            {
                LicenseValidator licence = LicenseValidator.GetInstance();
                return licence.LicenseCode != null && !(licence.HasExpiry && System.DateTime.Now > licence.ExpiryDate);
            }
        }
    }
}
