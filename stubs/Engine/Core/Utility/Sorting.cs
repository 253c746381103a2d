// Stand-in for the engine's Sorting: in-place quicksort over lists.
using System;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Utility
{
    public static class Sorting
    {
        /// <summary>
        /// Sorts keys in place and moves items with them (items[i] belongs to keys[i]).
        /// </summary>
        public static void QuickSort<TKey, TValue>(IList<TKey> keys, IList<TValue> items)
        {
            Comparer<TKey> comparer = Comparer<TKey>.Default;
            Sort(keys, 0, keys.Count - 1, (a, b) => comparer.Compare(a, b), (i, j) => Swap(items, i, j));
        }

        /// <summary>
        /// Sorts the list in place by the comparison.
        /// </summary>
        public static void QuickSort<T>(IList<T> list, Comparison<T> comparison)
        {
            Sort(list, 0, list.Count - 1, comparison, null);
        }

        private static void Sort<T>(IList<T> list, int low, int high, Comparison<T> comparison, Action<int, int> onSwap)
        {
            while (low < high)
            {
                T pivot = list[low + (high - low) / 2];
                int i = low;
                int j = high;
                while (i <= j)
                {
                    while (comparison(list[i], pivot) < 0)
                    {
                        i++;
                    }

                    while (comparison(list[j], pivot) > 0)
                    {
                        j--;
                    }

                    if (i <= j)
                    {
                        Swap(list, i, j);
                        onSwap?.Invoke(i, j);
                        i++;
                        j--;
                    }
                }

                // Recurse into the smaller part, loop over the larger, to bound the stack depth.
                if (j - low < high - i)
                {
                    Sort(list, low, j, comparison, onSwap);
                    low = i;
                }
                else
                {
                    Sort(list, i, high, comparison, onSwap);
                    high = j;
                }
            }
        }

        private static void Swap<T>(IList<T> list, int i, int j)
        {
            if (i != j)
            {
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
