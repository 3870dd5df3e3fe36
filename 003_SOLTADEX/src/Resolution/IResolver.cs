/*
 * Looks up a message processor by an integer key.
 */
using Processing.Pipeline;

namespace Resolution
{
	internal interface IResolver
	{
		IMessageProcessor Lookup(int p0);
	}
}
