/*
 * Bundles a multimedia device type, an integer notify type and a byte payload into one object; the
 * parameterless constructor leaves Content null and NotifyType zero until they are set.
 */
namespace SOLTADEX.Contracts
{
    using SOLTADEX.Communication.Plus.Application;

    public class NotifyContract
    {
        public NotifyContract()
        {
        }

        public NotifyContract(MultimediaDeviceType deviceType, int _notifyType, byte[] _content)
        {
            this.MultimediaDeviceType = deviceType;
            this.NotifyType = _notifyType;
            this.Content = _content;
        }

        public byte[] Content { get; set; }

        public MultimediaDeviceType MultimediaDeviceType { get; set; }

        public int NotifyType { get; set; }
    }
}
