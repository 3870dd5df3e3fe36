// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.Reflection;

namespace ESBasic.Emit.ForEntity
{
    /// <summary>Reads and writes an entity's properties by name.</summary>
    public interface IPropertyQuicker
    {
        object GetValue(object entity, string propertyName);
        void SetValue(object entity, string propertyName, object value);
        object GetPropertyValue(object entity, string propertyName);
        void SetPropertyValue(object entity, string propertyName, object value);
    }

    public static class PropertyQuickerFactory
    {
        public static IPropertyQuicker CreatePropertyQuicker(Type entityType)
        {
            return new ReflectionPropertyQuicker(entityType);
        }

        private class ReflectionPropertyQuicker : IPropertyQuicker
        {
            private readonly Type entityType;

            public ReflectionPropertyQuicker(Type entityType)
            {
                this.entityType = entityType;
            }

            private PropertyInfo Find(string propertyName)
            {
                PropertyInfo property = this.entityType.GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (property == null)
                {
                    throw new ArgumentException(this.entityType.FullName + " has no property " + propertyName);
                }
                return property;
            }

            public object GetValue(object entity, string propertyName)
            {
                return this.Find(propertyName).GetValue(entity, null);
            }

            public void SetValue(object entity, string propertyName, object value)
            {
                this.Find(propertyName).SetValue(entity, value, null);
            }

            public object GetPropertyValue(object entity, string propertyName)
            {
                return this.GetValue(entity, propertyName);
            }

            public void SetPropertyValue(object entity, string propertyName, object value)
            {
                this.SetValue(entity, propertyName, value);
            }
        }
    }
}

namespace ESBasic.Emit.DynamicBridge
{
    /// <summary>Ties events to methods of another object found by name.</summary>
    public interface IEventBridge
    {
        /// <summary>Subscribes the target's methods to the source's events.</summary>
        void Initialize();

        /// <summary>The delegate that calls the target's method.</summary>
        Delegate GetDelagate();
    }

    /// <summary>A bridge from a delegate type to one method of a target.</summary>
    public static class DynamicBridgeFactory
    {
        public static IEventBridge CreateEventBridge(Type delegateType, object target, string methodName)
        {
            return new MethodBridge(Delegate.CreateDelegate(delegateType, target, methodName));
        }

        private class MethodBridge : IEventBridge
        {
            private readonly Delegate handler;

            public MethodBridge(Delegate handler)
            {
                this.handler = handler;
            }

            public void Initialize()
            {
            }

            public Delegate GetDelagate()
            {
                return this.handler;
            }
        }
    }

    /// <summary>A bridge from every event of TSource to the target's method named the prefix followed by the event's name.</summary>
    public static class DynamicEventBridgeFactory
    {
        public static IEventBridge CreateEventBridge<TSource, TTarget>(TSource source, TTarget target, string methodPrefix)
        {
            return new EventsBridge(typeof(TSource), source, target, methodPrefix);
        }

        private class EventsBridge : IEventBridge
        {
            private readonly Type sourceType;
            private readonly object source;
            private readonly object target;
            private readonly string methodPrefix;
            private Delegate lastBound;

            public EventsBridge(Type sourceType, object source, object target, string methodPrefix)
            {
                this.sourceType = sourceType;
                this.source = source;
                this.target = target;
                this.methodPrefix = methodPrefix;
            }

            /// <summary>Binds each event that has a method of that name and signature; the others stay unbound.</summary>
            public void Initialize()
            {
                foreach (EventInfo evt in this.sourceType.GetEvents())
                {
                    MethodInfo invoke = evt.EventHandlerType.GetMethod("Invoke");
                    Type[] parameterTypes = Array.ConvertAll(invoke.GetParameters(), p => p.ParameterType);
                    MethodInfo method = this.target.GetType().GetMethod(this.methodPrefix + evt.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, parameterTypes, null);
                    if (method == null)
                    {
                        continue;
                    }
                    this.lastBound = Delegate.CreateDelegate(evt.EventHandlerType, this.target, method);
                    evt.AddEventHandler(this.source, this.lastBound);
                }
            }

            public Delegate GetDelagate()
            {
                return this.lastBound;
            }
        }
    }
}
