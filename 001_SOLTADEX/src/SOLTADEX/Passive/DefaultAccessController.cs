namespace SOLTADEX.Passive
{
    /// <summary>
    /// The access controller a manager has until the application sets its own: every guest may
    /// reach every device.
    /// </summary>
    public class DefaultAccessController : IAccessController
    {
        public bool AllowAccess(string guestID, MultimediaDeviceType type)
        {
            return true;
        }
    }
}
