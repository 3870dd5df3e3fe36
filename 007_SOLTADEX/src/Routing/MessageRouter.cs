/*
 * Sends a message to one of two hooks supplied by a subclass when its message type matches the
 * configured mode, and otherwise returns it unchanged. Messages going forward that match go to
 * OnRejected, and those going backward go to OnAccepted. The Active, Mode and type-list properties
 * together decide what matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Routing
{
    /// <summary>
    /// A processor that hands messages on by their message type.
    /// </summary>
    internal abstract partial class MessageRouter : IProcessor
    {
        /// <summary>
        /// When false, both directions return the message as given without checking its type.
        /// </summary>
        private bool active;
        private IList<int> allowedTypes;
        private IList<int> excludedTypes;
        private RoutingMode mode;

        /// <summary>
        /// Each hook's return value becomes the result of the matching Process call.
        /// </summary>
        protected abstract Message OnAccepted(Message p0);
        protected abstract Message OnRejected(Message p0);

        #region Methods
        /// <summary>
        /// Processes the message on its way back.
        /// </summary>
        public Message ProcessBackward(Message p)
        {
            if (!active)
            {
                return p;
            }

            if (Matches(p.Header.MessageType))
            {
                return OnAccepted(p);
            }

            return p;
        }

        /// <summary>
        /// Processes the message on its way out.
        /// </summary>
        public Message ProcessForward(Message p)
        {
            if (!active)
            {
                return p;
            }

            // A message that does not match passes on unchanged, as in ProcessBackward.
            if (this.Matches(p.Header.MessageType))
            {
                return this.OnRejected(p);
            }

            return p;
        }

        #endregion

        #region Private
        private bool Matches(int a)
        {
            if (this.mode == RoutingMode.All)
            {
                return true;
            }

            // Example: in Include mode with allowed types {3, 5}, type 5 matches and type 4 does
            // not.
            if (this.mode == RoutingMode.Include)
            {
                foreach (var i in this.allowedTypes)
                {
                    if (i == a)
                        return true;
                }
                return false;
            }
            else
            {
                // Any mode other than All or Include reads the list as types to refuse: with {7},
                // type 7 does not match and every other type does.
                foreach (var i in this.excludedTypes)
                {
                    bool e = i == a;
                    if (e)
                        return false;
                }
                return true;
            }
        }
        #endregion

        #region Properties
        public bool Active
        {
            get { return this.active; }
            set { this.active = value; }
        }

        public IList<int> AllowedTypes
        {
            // A null value is stored as an empty list, so Include mode then matches no type.
            set { this.allowedTypes = value ?? new List<int>(); }
        }

        public RoutingMode Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        public IList<int> ExcludedTypes
        {
            set { this.excludedTypes = value ?? new List<int>(); }
        }
        #endregion
    }
}
