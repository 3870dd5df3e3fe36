/*
 * Declares message serialization on top of the encryption settings. Deserialize builds a TBody
 * from a ProcessedMessage and needs a public parameterless constructor. The Serialize overloads
 * build a ProcessedMessage from an envelope or from string and integer values, with an optional
 * body. ParseHeader returns an envelope built from another envelope.
 */
using System.Runtime.CompilerServices;
using ConnectionStates;
using Encryption;
using Messaging4;
using Messaging.Envelopes;

namespace RequestBuilding
{
	internal interface ConnectionEventArgs : EncryptionSettings
	{
		[SpecialName]
		ConnectionStatus Configuration();

		TBody Deserialize<TBody>(ProcessedMessage p0) where TBody : class, new();

		ProcessedMessage Serialize<TBody>(IMessageEnvelope p0, TBody body) where TBody : class;

		ProcessedMessage Serialize<TBody>(string p0, int p1, TBody body, string p3, int p4) where TBody : class;

		ProcessedMessage Serialize<TBody>(string p0, int p1, TBody body, string p3) where TBody : class;

		ProcessedMessage Serialize<TBody>(string p0, int p1, TBody body) where TBody : class;

		ProcessedMessage Serialize(string p0, int p1);

		IMessageEnvelope ParseHeader(IMessageEnvelope p0);
	}
}
