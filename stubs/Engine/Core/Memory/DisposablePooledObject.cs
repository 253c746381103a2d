// Stand-in for the engine's DisposablePooledObject: a base for objects reused through a pool per type.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Engine.Memory
{
    /// <summary>
    /// Subclasses hand out instances through Get; Dispose clears them (OnRelease) and puts them
    /// back in their type's pool.
    /// </summary>
    public abstract class DisposablePooledObject : IDisposable
    {
        private static readonly ConcurrentDictionary<Type, ConcurrentBag<DisposablePooledObject>> Pools = new ConcurrentDictionary<Type, ConcurrentBag<DisposablePooledObject>>();

        private bool IsInPool;

        /// <summary>
        /// A pooled instance of T, or a new one from create when the pool is empty.
        /// </summary>
        protected static T Get<T>(Func<T> create) where T : DisposablePooledObject
        {
            DisposablePooledObject item;
            T result = Pools.GetOrAdd(typeof(T), t => new ConcurrentBag<DisposablePooledObject>()).TryTake(out item) ? (T)item : create();
            result.IsInPool = false;
            return result;
        }

        /// <summary>
        /// Clears the instance's references before it goes back to the pool.
        /// </summary>
        protected virtual void OnRelease()
        {
        }

        public void Dispose()
        {
            if (!IsInPool)
            {
                IsInPool = true;
                OnRelease();
                Pools.GetOrAdd(GetType(), t => new ConcurrentBag<DisposablePooledObject>()).Add(this);
            }
        }
    }
}
