using ResponseModels;
using Sessions.Slots;
using System.Runtime.CompilerServices;

namespace Connectors
{
	/// <summary>
	/// SpecialName flags members to the runtime and tools as specially named, as property accessors
	/// are; keep it on these methods.
	/// </summary>
	internal interface ConnectorHandle
	{
		[SpecialName]
		void SetSink(IMessageTypeRegistry p0);

		/// <summary>
		/// Takes one Message and returns another, so the reply can be a different instance from the
		/// request.
		/// </summary>
		Message ResolvePacket(Message p0);
	}
}
