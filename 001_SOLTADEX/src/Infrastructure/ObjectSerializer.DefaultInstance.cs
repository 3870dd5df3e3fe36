/*
 * Holds a process-wide default ISerializer, initially a new ObjectSerializer, which any caller can
 * read or replace.
 */
using Serialization;

namespace Infrastructure
{
    partial class ObjectSerializer
    {
        private static ISerializer instance = new ObjectSerializer();

        
        public static ISerializer DefaultSerializer()
        {
            return instance;
        }

        public static void SetDefaultSerializer(ISerializer serializer)
        {
            instance = serializer;
        }
    }
}
