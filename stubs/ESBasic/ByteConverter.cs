// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
using System;
using System.Text;

namespace ESBasic
{
    /// <summary>Turns simple values into little-endian bytes and back.</summary>
    public static class ByteConverter
    {
        public static bool SupportType(Type type)
        {
            return type.IsEnum || type == typeof(bool) || type == typeof(byte) || type == typeof(sbyte) || type == typeof(char)
                || type == typeof(short) || type == typeof(ushort) || type == typeof(int) || type == typeof(uint)
                || type == typeof(long) || type == typeof(ulong) || type == typeof(float) || type == typeof(double)
                || type == typeof(DateTime);
        }

        public static byte[] ToBytes(int value)
        {
            return BitConverter.GetBytes(value);
        }

        public static byte[] ToBytes(Type type, object value)
        {
            if (type.IsEnum)
            {
                return ToBytes(Enum.GetUnderlyingType(type), Convert.ChangeType(value, Enum.GetUnderlyingType(type)));
            }
            if (type == typeof(bool)) return BitConverter.GetBytes((bool)value);
            if (type == typeof(byte)) return new byte[] { (byte)value };
            if (type == typeof(sbyte)) return new byte[] { (byte)(sbyte)value };
            if (type == typeof(char)) return BitConverter.GetBytes((char)value);
            if (type == typeof(short)) return BitConverter.GetBytes((short)value);
            if (type == typeof(ushort)) return BitConverter.GetBytes((ushort)value);
            if (type == typeof(int)) return BitConverter.GetBytes((int)value);
            if (type == typeof(uint)) return BitConverter.GetBytes((uint)value);
            if (type == typeof(long)) return BitConverter.GetBytes((long)value);
            if (type == typeof(ulong)) return BitConverter.GetBytes((ulong)value);
            if (type == typeof(float)) return BitConverter.GetBytes((float)value);
            if (type == typeof(double)) return BitConverter.GetBytes((double)value);
            if (type == typeof(DateTime)) return BitConverter.GetBytes(((DateTime)value).Ticks);
            throw new NotSupportedException(type.FullName);
        }

        /// <summary>Reads a value of type T at the offset and moves the offset past it.</summary>
        public static T Parse<T>(byte[] buffer, ref int offset)
        {
            return (T)Parse(typeof(T), buffer, ref offset);
        }

        public static object Parse(Type type, byte[] buffer, ref int offset)
        {
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Parse(Enum.GetUnderlyingType(type), buffer, ref offset));
            }
            object result;
            int size;
            if (type == typeof(bool)) { result = BitConverter.ToBoolean(buffer, offset); size = 1; }
            else if (type == typeof(byte)) { result = buffer[offset]; size = 1; }
            else if (type == typeof(sbyte)) { result = (sbyte)buffer[offset]; size = 1; }
            else if (type == typeof(char)) { result = BitConverter.ToChar(buffer, offset); size = 2; }
            else if (type == typeof(short)) { result = BitConverter.ToInt16(buffer, offset); size = 2; }
            else if (type == typeof(ushort)) { result = BitConverter.ToUInt16(buffer, offset); size = 2; }
            else if (type == typeof(int)) { result = BitConverter.ToInt32(buffer, offset); size = 4; }
            else if (type == typeof(uint)) { result = BitConverter.ToUInt32(buffer, offset); size = 4; }
            else if (type == typeof(long)) { result = BitConverter.ToInt64(buffer, offset); size = 8; }
            else if (type == typeof(ulong)) { result = BitConverter.ToUInt64(buffer, offset); size = 8; }
            else if (type == typeof(float)) { result = BitConverter.ToSingle(buffer, offset); size = 4; }
            else if (type == typeof(double)) { result = BitConverter.ToDouble(buffer, offset); size = 8; }
            else if (type == typeof(DateTime)) { result = new DateTime(BitConverter.ToInt64(buffer, offset)); size = 8; }
            else throw new NotSupportedException(type.FullName);
            offset += size;
            return result;
        }
    }
}
