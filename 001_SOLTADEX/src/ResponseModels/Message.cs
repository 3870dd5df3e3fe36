using ContractContexts;
using System.Net;
using System.Runtime.CompilerServices;

namespace ResponseModels
{
    internal interface Message
    {
        [SpecialName]
        IPEndPoint GetEndPoint();

        ContractContext Header { get; }

        /// <summary>
        /// Length is reported apart from the payload; the contract does not tie the two together.
        /// </summary>
        int GetLength();

        byte[] GetPayload();
    }
}
