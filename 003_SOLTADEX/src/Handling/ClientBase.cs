/*
 * Adds to the information handler a boolean CanHandle test on an integer.
 */
namespace Handling
{
	internal interface ClientBase : InformationHandling.IInformationHandler
	{
		bool CanHandle(int p0);
	}
}
