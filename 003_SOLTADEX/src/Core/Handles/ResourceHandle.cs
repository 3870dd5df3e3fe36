/*
 * Wraps a read-only id and generation pair exposed through getters; the fields are readonly, so
 * only a constructor can set them.
 */
namespace Core.Handles
{
    internal class ResourceHandle
    {
        private readonly uint id;
        private readonly uint generation;

        internal ResourceHandle(Configuration2.ResourceOptions options)
        {
        }

        public uint Id
        {
            get { return this.id; }
        }

        public uint Generation
        {
            get { return this.generation; }
        }
    }
}
