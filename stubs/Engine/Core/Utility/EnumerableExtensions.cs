// Stand-in for the engine's enumerable helpers (the item with the largest key).
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The item whose key is largest (the first of equals), or default for an empty source.
        /// </summary>
        public static T MaxObject<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            Comparer<TKey> comparer = Comparer<TKey>.Default;
            T best = default(T);
            TKey bestKey = default(TKey);
            bool isFirst = true;
            foreach (T item in source)
            {
                TKey key = keySelector(item);
                if (isFirst || comparer.Compare(key, bestKey) > 0)
                {
                    best = item;
                    bestKey = key;
                    isFirst = false;
                }
            }

            return best;
        }
    }
}
