/*
 * Writes and reads composite objects as a 4-byte length header followed by each eligible property
 * value in name order, and builds a text description of a type's byte layout. WriteObject and
 * ReadObject are the SerializerBase hooks for objects and hand each property to WriteValue and
 * ReadValue. Both take their property list from GetTypeMetadata, so the order of bytes matches on
 * both sides, and ExplainType walks that same list to report where each field falls.
 */
using System;
using Resources;

namespace Infrastructure
{
    internal partial class ObjectSerializer : SerializerBase
    {
        protected override void WriteObject(System.Type type, object obj, System.IO.MemoryStream ms)
        {
            // A null object is written as a header of -1 with no body; ReadObject treats any
            // negative header as null.
            if (obj == null)
            {
                ms.Write(ESBasic.ByteConverter.ToBytes(-1), 0, 4);//null
                return;
            }

            // Properties go into a separate stream first so the body length, e.g. 12 bytes, is
            // known and can be written as the header before the body.
            System.IO.MemoryStream writer = new System.IO.MemoryStream();
            TypeMetadata quicker = this.GetTypeMetadata(type);
            for (int i = 0; i < quicker.GetProperties().Length; ++i)
            {
                object memberObj = quicker.GetPropertyQuicker().GetValue(obj, quicker.GetProperties()[i].Name);
                this.WriteValue(writer, quicker.GetProperties()[i].PropertyType, memberObj);
            }

            byte[] body = writer.ToArray();
            byte[] head = ESBasic.ByteConverter.ToBytes(body.Length);//总长度
            ms.Write(head, 0, head.Length);
            ms.Write(body, 0, body.Length);
        }

        protected override object ReadObject(System.Type type, byte[] buffer, ref int startIndex)
        {
            object obj = null;
            // Reads the int header written by WriteObject through startIndex; the length itself is
            // not used further, since properties are read back one by one in sorted order.
            bool isFormat = ESBasic.ByteConverter.Parse<int>(buffer, ref startIndex) > -1;
            if (!isFormat)
            {
                return obj;
            }

            // Activator.CreateInstance needs a public parameterless constructor for reference
            // types; a value type gets its default value boxed.
            obj = Activator.CreateInstance(type);
            TypeMetadata quicker = this.GetTypeMetadata(type);
            for (int i = 0; i < quicker.GetProperties().Length; ++i)
            {
                object memberObj = this.ReadValue(quicker.GetProperties()[i].PropertyType, buffer, ref startIndex);
                this.SetPropertyValue(type, quicker.GetPropertyQuicker(), obj, quicker.GetProperties()[i].Name, memberObj);
            }

            return obj;
        }

        private void SetPropertyValue(System.Type type, ESBasic.Emit.ForEntity.IPropertyQuicker quicker, object obj, string propertyName, object propertyValue)
        {
            // For a value type obj is a boxed copy, so properties are set through reflection on
            // that box, which is the object ReadObject returns.
            if (type.IsValueType)
            {
                ESBasic.Helpers.ReflectionHelper.SetProperty(obj, propertyName, propertyValue);
            }
            else
            {
                quicker.SetValue(obj, propertyName, propertyValue);
            }
        }

        /// <summary>
        /// 获取一个类型的解释说明
        /// </summary>
        public void ExplainType(string name, Type type, ref int index, System.Text.StringBuilder lengthExpression, System.Text.StringBuilder result)
        {
            // Types ByteConverter handles directly have a fixed size, measured by converting a
            // default sample; e.g. an int gives 4 bytes and moves index on by 4.
            if (ESBasic.ByteConverter.SupportType(type))
            {
                object sample = Activator.CreateInstance(type);
                byte[] bytes = ESBasic.ByteConverter.ToBytes(type, sample);
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(554), (object)name));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(596), (object)ESBasic.Helpers.TypeHelper.GetClassSimpleName(type)));
                // The offset is shown as the fixed index followed by the text in lengthExpression,
                // which collects the variable-length terms met so far.
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(628), (object)(index.ToString() + lengthExpression.ToString())));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(672), (object)bytes.Length));
                result.Append(ResourceDecoder.ReadEmbeddedString(708));
                index = index + bytes.Length;
                return;
            }

            //string 或 byte[]
            if (type == typeof(string) || type == typeof(byte[]))
            {
                // A string or byte array is described as two entries: a 4-byte length prefix, then
                // a body whose size is named after the field.
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(554), (object)(name + ResourceDecoder.ReadEmbeddedString(714))));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(596), (object)ResourceDecoder.ReadEmbeddedString(724)));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(628), (object)(index.ToString() + lengthExpression.ToString())));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(672), (object)4));
                result.Append(ResourceDecoder.ReadEmbeddedString(708));
                // Only the fixed 4 bytes of the prefix move index; the body's variable length is
                // added to lengthExpression so later offsets carry it as a term.
                index = index + 4;

                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(554), (object)name));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(596), (object)ESBasic.Helpers.TypeHelper.GetClassSimpleName(type)));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(628), (object)(index.ToString() + lengthExpression.ToString())));
                result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(672), (object)(name + ResourceDecoder.ReadEmbeddedString(714))));
                result.Append(ResourceDecoder.ReadEmbeddedString(708));
                lengthExpression.Append(string.Format(ResourceDecoder.ReadEmbeddedString(734), (object)name));
                return;
            }

            //List
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>)
                                       || type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)))
            {
                // Lists, dictionaries, other generic types and arrays return without appending
                // anything or moving index.
                return;
            }

            //Dictionary
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IDictionary<,>)
                                       || type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.Dictionary<,>)))
            {
                return;
            }

            if (type.IsGenericType || type.IsArray)
            {
                return;
            }

            //记录自定义类型
            string typeName = ESBasic.Helpers.TypeHelper.GetClassSimpleName(type);
            // Any other type is treated as a nested object: one 4-byte header entry, matching the
            // length header WriteObject emits.
            result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(554), (object)(typeName + ResourceDecoder.ReadEmbeddedString(714))));
            result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(596), (object)ResourceDecoder.ReadEmbeddedString(724)));
            result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(628), (object)(index.ToString() + lengthExpression.ToString())));
            result.Append(string.Format(ResourceDecoder.ReadEmbeddedString(672), (object)4));
            result.Append(ResourceDecoder.ReadEmbeddedString(708));
            index = index + 4;

            // Recurses over the nested type's properties in the same sorted order used for
            // writing, sharing index and lengthExpression.
            TypeMetadata quicker = this.GetTypeMetadata(type);
            for (int i = 0; i < quicker.GetProperties().Length; ++i)
            {
                this.ExplainType(quicker.GetProperties()[i].Name, quicker.GetProperties()[i].PropertyType, ref index, lengthExpression, result);
            }
        }
    }
}
