using System.Collections.Generic;

namespace SOLTADEX.Communication.Basic.Engine.Tcp.StriveServer
{
    /// <summary>
    /// The contract of a text protocol: the byte sequences that end a message.
    /// </summary>
    public interface ITextContractHelper
    {
        List<byte[]> EndTokens { get; }
    }
}
