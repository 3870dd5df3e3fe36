/*
 * Declares a logger holder with an owner handle and a get/set message filter mode, and Transform,
 * which maps one Message to another.
 */
using ChannelRequests;
using ConnectorHandles;
using ESBasic.Loggers;
using MessageFilters;

namespace LoggingHost
{
    internal interface IHostLogger
    {
        void SetLogger(IAgileLogger logger);

        IMessageFilter GetMode();

        void SetMode(IMessageFilter mode);

        void SetOwner(ConnectorHandle owner);

        Message Transform(Message message);
    }
}
