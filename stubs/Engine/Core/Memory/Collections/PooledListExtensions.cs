// Stand-in for the engine's pooled-list extensions (copy into a pooled list, sort in place).
using System;
using System.Collections.Generic;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public static class PooledListExtensions
    {
        /// <summary>
        /// The items in a pooled list; the caller disposes it.
        /// </summary>
        public static PooledList<T> ToPooledList<T>(this IEnumerable<T> source)
        {
            PooledList<T> list = PooledList<T>.Get(source is ICollection<T> collection ? collection.Count : 16);
            list.AddRange(source);
            return list;
        }

        /// <summary>
        /// Sorts the list in place by the comparison.
        /// </summary>
        public static void QuickSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            Sorting.QuickSort(list, comparison);
        }
    }
}
