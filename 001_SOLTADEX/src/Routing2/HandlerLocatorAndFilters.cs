/*
 * Routes messages by integer type and passes them through filter stages. CachedHandlerLocator
 * picks the first handler that accepts a type and remembers that choice. CompositeRule and
 * AlwaysTrueRule answer yes/no questions about a message. MessageFilterBase uses a message's
 * header type to decide whether its subclass transforms the message. FilterChain runs a list of
 * channels forward in list order or backward in reverse, and PassThroughFilter returns its input
 * unchanged.
 */
using System.Collections.Generic;
using ESBasic.Collections;
using ChannelRequests;
using Handlers2;
using e0UPVxhlbx0rhIejLvM;
using h5Of7qhGqMkglH4f2GD;
using jjFuQZh0JULxPM7I7W8;
using Routing2;
using Rules;
using PassThroughRules;
using Filtering;
using FilterChains;
using PassThroughFilters;
namespace Routing2
{
    /// <summary>
    /// 消息处理器配置类，按消息类型缓存对应的处理器
    /// </summary>
    internal sealed class CachedHandlerLocator : IMessageTypeRegistry
    {
        /// <summary>
        /// Maps a message type to the handler found for it. Only successful lookups are stored, so
        /// a type no handler accepts is scanned again on every call.
        /// </summary>
        private SortedArray<int, IMessageHandler> _dicCache;
        /// <summary>
        /// Lock object guarding additions to _dicCache.
        /// </summary>
        private object _obj;
        private IList<IMessageHandler> _subProcesores;

        public CachedHandlerLocator(IEnumerable<IMessageHandler> processers)
        {
            _obj = new object();
            _dicCache = new SortedArray<int, IMessageHandler>();
            _subProcesores = new List<IMessageHandler>();
            // Copies the given sequence, so later changes to the caller's collection don't affect
            // lookups. The Handlers setter below instead stores the list reference as given.
            _subProcesores = new List<IMessageHandler>(processers);
        }

        /// <summary>
        /// 配置子处理器
        /// </summary>
        public IList<IMessageHandler> Handlers
        {
            // Replaces the handler list without clearing _dicCache, so types already cached keep
            // resolving to handlers chosen from the previous list.
            set
            {
                _subProcesores = value;
            }
        }

        /// <summary>
        /// 获取处理msgType指定的消息的处理器
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public IMessageHandler GetHandler(int msgType)
        {
            // A cache hit returns at once without consulting any handler.
            if (_dicCache.ContainsKey(msgType))
            {
                return _dicCache[msgType];
            }
            IMessageHandler found = null;
            // List order is priority: the first handler whose CanProcess accepts the type wins.
            // For example, with [A, B] where both accept type 12, A is returned and cached for 12.
            foreach (IMessageHandler processer in _subProcesores)
            {
                if (processer.CanProcess(msgType))
                {
                    found = processer;
                    break;
                }
            }
            if (found != null)
            {
                // Checks again under the lock because another caller may have cached the same type
                // between the scan and here, so Add runs at most once per type.
                lock (_obj)
                {
                    if (!_dicCache.ContainsKey(msgType))
                    {
                        _dicCache.Add(msgType, found);
                    }
                }
            }
            // Null when no handler accepts msgType.
            return found;
        }
    }
}
namespace Rules
{
    /// <summary>
    /// 组合规则：启用时要求所有子规则都通过，未启用时始终通过
    /// </summary>
    internal sealed class CompositeRule : IMessageObserver
    {
        private IList<IMessageObserver> _children;
        private bool _negated;

        public IList<IMessageObserver> Children
        {
            set
            {
                // A null list becomes empty, so an enabled check over it passes.
                _children = value ?? new List<IMessageObserver>();
            }
        }

        public bool Negated
        {
            get
            {
                return _negated;
            }
            set
            {
                _negated = value;
            }
        }

        /// <summary>
        /// When Negated is false, returns true without looking at the children. When it is true,
        /// every child's MatchesAll must pass, and an empty child list passes.
        /// </summary>
        public bool MatchesAll(Message msg)
        {
            if (!_negated)
            {
                return true;
            }
            foreach (IMessageObserver child in _children)
            {
                if (!child.MatchesAll(msg))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same structure as MatchesAll but asks each child MatchesAny. A single child returning
        /// false makes the result false.
        /// </summary>
        public bool MatchesAny(Message msg)
        {
            if (!_negated)
            {
                return true;
            }
            foreach (IMessageObserver child in _children)
            {
                if (!child.MatchesAny(msg))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
namespace PassThroughRules
{
    /// <summary>
    /// 什么都不处理，始终返回 true
    /// </summary>
    internal sealed class AlwaysTrueRule : IMessageObserver
    {
        #region IMessageObserver 成员

        public bool MatchesAll(Message rp)
        {
            return true;
        }

        public bool MatchesAny(Message rp)
        {
            return true;
        }
        #endregion
    }
}
namespace Filtering
{
    /// <summary>
    /// 子消息处理器
    /// </summary>
    internal abstract class MessageFilterBase : IInboundChannel
    {
        /// <summary>
        /// Selects how IsMatch reads the type lists: All ignores them, Included uses only
        /// IncludedTypes, and Excluded uses only ExcludedTypes.
        /// </summary>
        public enum MatchMode
        {
            All = 0,
            Included = 1,
            Excluded = 2
        }

        #region IInboundChannel 成员

        /// <summary>
        /// A disabled filter or an unmatched type returns the same message object. Only a match
        /// hands the message to the subclass's TransformBackward.
        /// </summary>
        public Message ProcessBackward(Message a)
        {
            if (!_enabled)
            {
                return a;
            }
            if (IsMatch(a.Header.MessageType))
            {
                return TransformBackward(a);
            }
            return a;
        }

        /// <summary>
        /// Same gate as ProcessBackward, but a match goes to TransformForward.
        /// </summary>
        public Message ProcessForward(Message a)
        {
            if (!_enabled)
            {
                return a;
            }
            if (IsMatch(a.Header.MessageType))
            {
                return TransformForward(a);
            }
            return a;
        }
        #endregion
        /// <summary>
        /// 判断该子处理器是否处理指定类型的消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        private bool IsMatch(int msgType)
        {
            // Any mode other than All and Included falls through to the exclusion check. For
            // example, Included with {5, 7} matches type 7 but not 3, while Excluded with {5, 7}
            // matches 3 but not 7.
            if (_mode == MatchMode.All)
            {
                return true;
            }
            if (_mode == MatchMode.Included)
            {
                foreach (int type in _includedTypes)
                {
                    if (type == msgType)
                    {
                        return true;
                    }
                }
                return false;
            }
            foreach (int type in _excludedTypes)
            {
                if (type == msgType)
                {
                    return false;
                }
            }
            return true;
        }

        private bool _enabled;
        private IList<int> _includedTypes;
        private IList<int> _excludedTypes;
        private MatchMode _mode;

        protected abstract Message TransformBackward(Message p0);

        protected abstract Message TransformForward(Message p0);

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public IList<int> IncludedTypes
        {
            set
            {
                // A null list becomes empty, so Included mode then matches nothing. An empty
                // ExcludedTypes likewise makes Excluded mode match everything.
                _includedTypes = value ?? new List<int>();
            }
        }

        public MatchMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }

        public IList<int> ExcludedTypes
        {
            set
            {
                _excludedTypes = value ?? new List<int>();
            }
        }
    }
}
namespace FilterChains
{
    /// <summary>
    /// 消息处理管道。如果处理器2引用了处理器1在消息管道的处理结果，则必须确保 处理器1的优先级先于处理器2
    /// </summary>
    internal sealed class FilterChain : IInboundChannel
    {
        private IList<IInboundChannel> _filters;

        #region Pipe 成员

        public IList<IInboundChannel> Filters
        {
            set
            {
                // A null list becomes empty, so both passes return their input unchanged.
                _filters = value ?? new List<IInboundChannel>();
            }
        }
        /// <summary>
        /// 按优先级顺序依次执行各子处理器，返回最后一个子处理器的处理结果
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public Message ProcessForward(Message src)
        {
            // A null message short-circuits before any filter runs.
            if (src == null)
            {
                return null;
            }
            Message current = src;
            // Each filter receives the previous filter's output. With [A, B, C], the forward pass
            // runs A, then B, then C.
            for (int i = 0; i < _filters.Count; i++)
            {
                IInboundChannel filter = _filters[i];
                current = filter.ProcessForward(current);
            }
            return current;
        }

        /// <summary>
        /// 按优先级倒序依次执行各子处理器，返回最后执行的子处理器的处理结果
        /// </summary>
        public Message ProcessBackward(Message a)
        {
            if (a == null)
            {
                return null;
            }
            Message current = a;
            // Walks the list from the end, so with [A, B, C] the backward pass runs C, B, A,
            // mirroring ProcessForward.
            for (int i = _filters.Count - 1; i >= 0; i--)
            {
                IInboundChannel filter = _filters[i];
                current = filter.ProcessBackward(current);
            }
            return current;
        }
        #endregion
    }
}
namespace PassThroughFilters
{
    /// <summary>
    /// 直接返回原消息，不做任何处理
    /// </summary>
    internal sealed class PassThroughFilter : IInboundChannel
    {
        #region IInboundChannel 成员

        /// <summary>
        /// Returns the argument itself in both directions.
        /// </summary>
        public Message ProcessForward(Message src)
        {
            return src;
        }

        public Message ProcessBackward(Message a)
        {
            return a;
        }
        #endregion
    }
}
