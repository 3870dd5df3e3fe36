using System.Collections.Generic;

namespace Composition
{
    /// <summary>
    /// Runs a message through a list of processors.
    /// </summary>
    internal sealed class ProcessorChain : IProcessor
    {
        private IList<IProcessor> processors;

        /// <summary>
        /// the child processors
        /// </summary>
        public IList<IProcessor> Processors
        {
            set { this.processors = value ?? new List<IProcessor>(); }
        }

        #region Methods

        /// <summary>
        /// Passes the message through the processors in order.
        /// </summary>
        public Message ProcessForward(Message a)
        {
            // A null input returns null without calling any processor.
            if (a == null)
            {
                return null;
            }

            Message p = a;
            // Each processor receives the previous one's output, so with processors A then B the
            // result is B(A(m)). A processor that returns null passes null on to the next.
            for (int i = 0; i < this.processors.Count; i++)
            {
                var processor = this.processors[i];
                p = processor.ProcessForward(p);
            }
            return p;
        }

        /// <summary>
        /// Passes the message through the processors in reverse order.
        /// </summary>
        public Message ProcessBackward(Message a)
        {
            if (a == null)
            {
                return null;
            }

            Message p = a;
            // Walks from the last processor to the first, so with A then B the backward result is
            // A(B(m)), the reverse of the forward order.
            for (int i = processors.Count - 1; i >= 0; i--)
            {
                var processor = this.processors[i];
                p = processor.ProcessBackward(p);
            }
            return p;
        }

        #endregion
    }
}
