namespace Listing
{
	/// <summary>
	/// What ListingService implements; nothing calls it through this interface.
	/// </summary>
	interface IListingService
	{
	}
}
