// A replacement for the outside utility library ESBasic, which can't be had: written from its callers in this tree.
namespace ESBasic
{
    public delegate void CbGeneric();
    public delegate void CbGeneric<T>(T obj);
    public delegate void CbGeneric<T1, T2>(T1 obj1, T2 obj2);
    public delegate void CbGeneric<T1, T2, T3>(T1 obj1, T2 obj2, T3 obj3);
    public delegate void CbGeneric<T1, T2, T3, T4>(T1 obj1, T2 obj2, T3 obj3, T4 obj4);
    public delegate void CbGeneric<T1, T2, T3, T4, T5>(T1 obj1, T2 obj2, T3 obj3, T4 obj4, T5 obj5);
    public delegate void CbGeneric<T1, T2, T3, T4, T5, T6>(T1 obj1, T2 obj2, T3 obj3, T4 obj4, T5 obj5, T6 obj6);
    public delegate void CbGeneric<T1, T2, T3, T4, T5, T6, T7>(T1 obj1, T2 obj2, T3 obj3, T4 obj4, T5 obj5, T6 obj6, T7 obj7);
    public delegate void CbSimple();
    public delegate void CbSimpleInt(int val);

    /// <summary>Two values carried together.</summary>
    public class Parameter<T1, T2>
    {
        public T1 Arg1;
        public T2 Arg2;

        public Parameter() { }

        public Parameter(T1 arg1, T2 arg2)
        {
            this.Arg1 = arg1;
            this.Arg2 = arg2;
        }
    }

    /// <summary>A slice of a byte array.</summary>
    public class DataBuffer
    {
        public byte[] Data;
        public int Offset;
        public int Count;

        public DataBuffer(byte[] data) : this(data, 0, data == null ? 0 : data.Length) { }

        public DataBuffer(byte[] data, int offset, int count)
        {
            this.Data = data;
            this.Offset = offset;
            this.Count = count;
        }

        public byte[] ToArray()
        {
            byte[] result = new byte[this.Count];
            System.Buffer.BlockCopy(this.Data, this.Offset, result, 0, this.Count);
            return result;
        }
    }
}
