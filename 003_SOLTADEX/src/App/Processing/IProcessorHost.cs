/*
 * Contract for a host that takes a ProcessorFactory through a set-only property and turns a
 * Message into a result Message.
 */
namespace App.Processing
{
	internal interface IProcessorHost
	{
		App.Processing.Factories.ProcessorFactory ProcesserFactory { set; }
		Message Process(Message message);
	}
}
