/*
 * Serializes an object to bytes by generic or runtime type, and deserializes from a buffer at an
 * offset into a T with a parameterless constructor.
 */
using System;

namespace Serialization
{
    internal interface ISerializer
    {
        T Deserialize<T>(byte[] buffer, int offset) where T : new();

        byte[] Serialize<T>(T obj);

        byte[] Serialize(Type type, object obj);
    }
}
