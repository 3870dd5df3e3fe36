using System;

namespace Annotations
{
    /// <summary>
    /// Marks a property that holds run-time state (a cursor, a target view, event wiring) rather
    /// than data; CompactObjectSerializer leaves such properties out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class GuardedMemberAttribute : Attribute
    {
    }
}
