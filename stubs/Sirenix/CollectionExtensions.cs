// Stand-in for Sirenix.Utilities' collection extensions: HashSet<T>.AddRange.
using System.Collections.Generic;

namespace Sirenix.Utilities
{
    public static class CollectionExtensions
    {
        public static HashSet<T> AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> range)
        {
            foreach (T item in range) hashSet.Add(item);
            return hashSet;
        }
    }
}
