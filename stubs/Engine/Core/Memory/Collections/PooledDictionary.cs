// Stand-in for the engine's PooledDictionary: a Dictionary reused through a pool, returned by Dispose.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory.Collections
{
    public class PooledDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IDisposable
    {
        private static readonly ConcurrentBag<PooledDictionary<TKey, TValue>> Pool = new ConcurrentBag<PooledDictionary<TKey, TValue>>();

        private bool IsInPool;

        private PooledDictionary()
        {
        }

        public static PooledDictionary<TKey, TValue> Get()
        {
            PooledDictionary<TKey, TValue> dictionary;
            if (!Pool.TryTake(out dictionary))
            {
                dictionary = new PooledDictionary<TKey, TValue>();
            }

            dictionary.IsInPool = false;
            return dictionary;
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
