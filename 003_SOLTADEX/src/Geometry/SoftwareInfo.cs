/*
 * Holds an integer width and height as plain fields, with no methods.
 */
namespace Geometry
{
	internal struct SoftwareInfo
	{
		internal int Width;

		internal int Height;
	}
}
