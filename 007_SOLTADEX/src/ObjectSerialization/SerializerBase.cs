using System;
using System.IO;

namespace ObjectSerialization
{
    /// <summary>
    /// The base of CompactObjectSerializer: Infrastructure.SerializerBase's format, with the custom types written by WriteCustom and read by ReadCustom.
    /// </summary>
    internal abstract class SerializerBase : Infrastructure.SerializerBase, CompactSerializerCore.SerializerCore
    {
        protected abstract void WriteCustom(Type type, object obj, MemoryStream stream);

        protected abstract object ReadCustom(Type type, byte[] buffer, ref int offset);

        protected override void WriteObject(Type type, object obj, MemoryStream ms)
        {
            this.WriteCustom(type, obj, ms);
        }

        protected override object ReadObject(Type type, byte[] buffer, ref int startIndex)
        {
            return this.ReadCustom(type, buffer, ref startIndex);
        }
    }
}
