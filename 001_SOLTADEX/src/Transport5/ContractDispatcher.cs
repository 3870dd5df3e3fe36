using ContractContexts;
using MessageKinds;
using ResponseModels;
using SessionStates;
using System.Runtime.CompilerServices;

namespace Transport5
{
    internal interface ContractDispatcher : ISessionState
    {
        [SpecialName]
        MessageKind GetMessageType();

        /// <summary>
        /// The new() constraint requires T to have a public parameterless constructor.
        /// </summary>
        T ParseBody<T>(Message p0) where T : class, new();

        /// <summary>
        /// Only the class constraint applies here, so T needs no parameterless constructor.
        /// </summary>
        Message CreateMessage<T>(ContractContext p0, T body) where T : class;

        Message CreateMessage<T>(string p0, int p1, T body, string p3, int p4) where T : class;

        Message CreateMessage<T>(string p0, int p1, T body, string p3) where T : class;

        Message CreateMessage<T>(string p0, int p1, T body) where T : class;

        /// <summary>
        /// This overload builds a message with no body argument.
        /// </summary>
        Message CreateMessage(string p0, int p1);

        ContractContext CopyContext(ContractContext p0);
    }
}
