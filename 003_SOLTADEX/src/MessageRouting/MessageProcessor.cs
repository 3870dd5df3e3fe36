/*
 * Hands each incoming channel message to DispatchMessage and returns its result.
 */
namespace MessageRouting
{
  internal partial class MessageProcessor : IRequestProcessor, IMessageProcessor
  {
    public MessageProcessor()
    {
    }

    public ChannelMessage ProcessMessage(ChannelMessage message) => this.DispatchMessage(message);
  }
}
