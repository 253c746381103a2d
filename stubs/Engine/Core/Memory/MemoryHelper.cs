// Stand-in for the engine's MemoryHelper: allocation-free list helpers.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory
{
    public static class MemoryHelper
    {
        /// <summary>
        /// A shared empty, read-only list.
        /// </summary>
        public static IList<T> EmptyList<T>()
        {
            return Array.Empty<T>();
        }

        /// <summary>
        /// Adds every item of source to list, without a LINQ enumerator.
        /// </summary>
        public static void AddFromList<T, TSource>(this ICollection<T> list, IEnumerable<TSource> source) where TSource : T
        {
            if (source is IList<TSource> sourceList)
            {
                for (int i = 0; i < sourceList.Count; i++)
                {
                    list.Add(sourceList[i]);
                }
            }
            else
            {
                foreach (TSource item in source)
                {
                    list.Add(item);
                }
            }
        }
    }
}
