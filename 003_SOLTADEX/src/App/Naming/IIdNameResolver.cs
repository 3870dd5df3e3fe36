/*
 * Contract that resolves an integer ID to a name string.
 */
namespace App.Naming
{
	internal interface IIdNameResolver
	{
		string GetNameById(int id);
	}
}
