/*
 * Combines a message envelope with cloning, and exposes a text codec through Origin.
 */
using System;
using System.Runtime.CompilerServices;
using Codec.Text;
using App.Messages;

namespace Addressing
{
	internal interface ICloneableEndpoint : IMessageEnvelope, ICloneable
	{
		[SpecialName]
		ITextCodec Origin();
	}
}
