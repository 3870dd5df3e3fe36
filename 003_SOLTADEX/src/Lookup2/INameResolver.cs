/*
 * Maps an integer to a string through ResolveName.
 */
namespace Lookup2
{
	internal interface INameResolver
	{
		string ResolveName(int p0);
	}
}
