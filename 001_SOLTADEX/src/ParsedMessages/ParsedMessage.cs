using Codecs;
using ContractContexts;
using System;
using System.Runtime.CompilerServices;

namespace ParsedMessages
{
    /// <summary>
    /// ICloneable.Clone returns object, so callers must cast the copy.
    /// </summary>
    internal interface ParsedMessage : ContractContext, ICloneable
    {
        [SpecialName]
        Decoder GetTextCodec();
    }
}
