/*
 * Declares the IListingService operations: registering names under a key, finding names by a key
 * with either a flag or a filter string, and a MessageReceived event. Its declared state is a
 * sorted table from each key to a sorted array of names.
 */
using System.Collections.Generic;
using ESBasic;
using ESBasic.Collections;

namespace Listing
{
	class ListingService : IListingService
	{
		private CbGeneric<string> messageReceived;
		private SortedArray<string, SortedArray<string>> nameTable;

		public event CbGeneric<string> MessageReceived
		{
			add
			{

			}

			remove
			{

			}
		}

		
		public List<string> FindNames(string key, bool option)
		{

            return null;
        }

		public List<string> FindNames(string key, string filter)
		{

            return null;
        }

		public void Register(string key, string name)
		{

		}

		void HandleMessage(string message)
		{

		}

		public ListingService()
		{
        }
	}
}
