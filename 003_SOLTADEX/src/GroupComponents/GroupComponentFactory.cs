/*
 * Builds the messaging parts of a group connection, picking compact or standard channel and
 * receiver implementations from the message mode.
 */
namespace GroupComponents
{
    using CompactChannels;
    using CompactReceivers;
    using ChannelMonitoring;
    using DefaultMessageSerializers;
    using GroupModes;
    using MessageChannels;
    using MessageReceivers;
    using MessageSerializers;
    using Monitors;
    using StandardChannels;
    using StandardReceivers;

    internal static class GroupComponentFactory
    {
        public static IMessageChannel CreateChannel(GroupMessageMode mode)
        {
            // Any mode other than Compact, including values not named in the enum, yields the
            // standard channel.
            if (mode == GroupMessageMode.Compact)
            {
                return new CompactMessageChannel();
            }
            return new StandardMessageChannel();
        }

        public static IMessageReceiver CreateReceiver(GroupMessageMode mode)
        {
            if (mode == GroupMessageMode.Compact)
            {
                return new CompactMessageReceiver();
            }
            return new StandardMessageReceiver();
        }

        /// <summary>
        /// The monitor and serializer have one implementation each and do not depend on the mode.
        /// </summary>
        public static IChannelMonitor CreateMonitor()
        {
            return new ChannelMonitor();
        }

        public static IMessageSerializer CreateSerializer()
        {
            return new MessageSerializer();
        }
    }
}
