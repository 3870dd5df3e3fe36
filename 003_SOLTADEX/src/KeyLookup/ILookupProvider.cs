/*
 * Defines lookups that return lists of names or of IDs for a key.
 */
using System.Collections.Generic;

namespace KeyLookup
{
    internal interface ILookupProvider
    {
        List<string> LookupNames(string key);

        List<string> LookupIds(string key);
    }
}
