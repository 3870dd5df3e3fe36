/*
 * Names each message type by its plain decimal number.
 */
using MessageTypeNaming;

namespace KeyNaming
{
    internal class DefaultKeyNamer : IMessageTypeFactory
    {
        public string GetKeyName(int messageType)
        {
            return messageType.ToString();
        }
    }
}
