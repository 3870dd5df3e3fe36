using System.Collections.Generic;
using System.Linq;

namespace Filtering
{
    /// <summary>
    /// A filter made of several child filters.
    /// </summary>
    internal sealed class CompositeFilter : IFilter
    {
        private IList<IFilter> filters = new List<IFilter>();
        private bool bypass;

        /// <summary>
        /// Sets the child filters.
        /// </summary>
        public IList<IFilter> Filters
        {
            // A null list is stored as an empty one, so the loops below never see null.
            set { filters = value ?? new List<IFilter>(); }
        }

        /// <summary>
        /// Gets/sets whether the child filters are bypassed, so that every message is accepted.
        /// </summary>
        public bool Bypass
        {
            get { return bypass; }
            set { bypass = value; }
        }

        /// <summary>
        /// Returns true when every child filter accepts the message.
        /// </summary>
        public bool AcceptsAll(Message a)
        {
            if (bypass)
                return true;
            // All returns true for an empty list, so with no children every message is accepted.
            return filters.All(p => p.AcceptsAll(a));
        }

        /// <summary>
        /// Returns true when no child filter rejects the message.
        /// </summary>
        public bool AcceptsAny(Message a)
        {
            if (bypass)
                return true;
            foreach (var p in filters)
            {
                // Stops at the first child whose AcceptsAny is false; later children are not
                // consulted.
                if (!p.AcceptsAny(a)) return false;
            }
            return true;
        }
    }
}
