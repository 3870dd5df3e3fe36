/*
 * A yes/no check on whether a guest may connect to a device type.
 */
namespace SOLTADEX.Passive
{
    public interface IMultimidiaGateway
    {
        bool AllowConnect(string guestID, MultimediaDeviceType deviceType);
    }
}
