/*
 * Gateway that admits every guest and device type without checks.
 */
using SOLTADEX;

namespace SOLTADEX.Passive
{
    public class DefaultMultimidiaGateway : IMultimidiaGateway
    {
        public bool AllowConnect(string guestID, MultimediaDeviceType deviceType)
        {
            return true;
        }
    }
}
