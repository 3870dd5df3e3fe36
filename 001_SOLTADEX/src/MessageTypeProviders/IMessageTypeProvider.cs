namespace MessageTypeProviders
{
    using aVngQGhCEZ8nH0HnGt4;
    using tQCVklhRuOA4MgukYkr;
    using uaquOnvZtINPCylYyIw;

    internal interface IMessageTypeProvider : ISessionState, Decoder
    {
        byte[] PublicKey { get; }

        /// <summary>
        /// Lookup is by key id; HasKey lets callers check before calling GetKeyPair.
        /// </summary>
        ParsedMessage GetKeyPair(string keyId);

        bool HasKey(string keyId);
    }
}
