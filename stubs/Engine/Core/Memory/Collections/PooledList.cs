// Stand-in for the engine's PooledList: a List reused through a pool, returned by Dispose.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public class PooledList<T> : List<T>, IDisposable
    {
        private static readonly ConcurrentBag<PooledList<T>> Pool = new ConcurrentBag<PooledList<T>>();

        private bool IsInPool;

        private PooledList()
        {
        }

        /// <summary>
        /// An empty pooled list with room for at least capacity items.
        /// </summary>
        public static PooledList<T> Get(int capacity)
        {
            PooledList<T> list;
            if (!Pool.TryTake(out list))
            {
                list = new PooledList<T>();
            }

            list.IsInPool = false;
            if (list.Capacity < capacity)
            {
                list.Capacity = capacity;
            }

            return list;
        }

        public void Dispose()
        {
            if (!IsInPool)
            {
                IsInPool = true;
                Clear();
                Pool.Add(this);
            }
        }
    }
}
