using ESBasic.Collections;
using System.Collections.Generic;

namespace Caching
{
    /// <summary>
    /// Looks up message handlers and caches them by message type.
    /// </summary>
    internal sealed class HandlerLocator : IHandlerSource
    {
        private SortedArray<int, MessageHandlerBase> handlerCache;
        private object cacheLock;
        private IList<MessageHandlerBase> handlers;

        #region Ctor
        /// <summary>
        /// Initializes a new instance of the HandlerLocator class.
        /// </summary>
        public HandlerLocator(IEnumerable<MessageHandlerBase> handlers)
        {
            this.handlerCache = new SortedArray<int, MessageHandlerBase>();
            this.cacheLock = new object();
            this.handlers = new List<MessageHandlerBase>();
            this.handlers = new List<MessageHandlerBase>(handlers);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Look up the handler for the input messageType.
        /// The handler will be used to handle messages whose message type are the input. 
        /// </summary>
        public MessageHandlerBase GetHandler(int messageType)
        {
            // A cache hit returns the handler found earlier for this type without checking the
            // handler list again.
            if (this.handlerCache.ContainsKey(messageType))
            {
                return this.handlerCache[messageType];
            }

            MessageHandlerBase handler = null;
            // The first handler in list order whose CanProcess accepts the type wins, so list
            // order decides between handlers that overlap.
            foreach (MessageHandlerBase candidate in this.handlers)
            {
                if (candidate.CanProcess(messageType))
                {
                    handler = candidate;
                    break;
                }
            }

            // Misses are not cached, so a type no handler accepts is searched again on every call
            // and returns null.
            if (handler != null)
            {
                lock (this.cacheLock)
                {
                    // Another caller may have cached this type between the search and taking the
                    // lock; the first entry added is the one kept.
                    if (!this.handlerCache.ContainsKey(messageType))
                    {
                        this.handlerCache.Add(messageType, handler);
                    }
                }
            }
            return handler;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Sets the handler list.
        /// </summary>
        public IList<MessageHandlerBase> Handlers
        {
            set { this.handlers = value; }
        }
        #endregion
    };
}
