using System;

namespace Serialization
{
    internal interface ISerializer
    {
        /// <summary>
        /// Reads from the given offset; T needs a parameterless constructor.
        /// </summary>
        T Deserialize<T>(byte[] buffer, int offset) where T : new();

        byte[] Serialize<T>(T obj);

        byte[] Serialize(Type type, object obj);

        /// <summary>
        /// Serialize&lt;T&gt; and Deserialize&lt;T&gt; under the names that some callers use.
        /// </summary>
        byte[] e9QxYN5di1Y<T>(T obj);

        T ywXxYZprI0E<T>(byte[] buffer, int offset) where T : new();
    }
}
