using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps released PooledBehaviour objects, inactive, under its own GameObject, one stack per type,
/// and hands them out again before creating new ones. Lives on MainManager's "Object Pool".
/// </summary>
internal class PooledBehaviourByTypePool : ExtendedBehaviour
{
    private readonly Dictionary<Type, Stack<PooledBehaviour>> ReleasedObjects = new Dictionary<Type, Stack<PooledBehaviour>>();
    private readonly HashSet<PooledBehaviour> UsedObjects = new HashSet<PooledBehaviour>();
    private readonly Dictionary<Type, Func<object>> CustomInitializers = new Dictionary<Type, Func<object>>();

    /// <summary>
    /// New objects of type T are made by customInitializer instead of on a new GameObject.
    /// </summary>
    public void RegisterCustomInitializer<T>(Func<T> customInitializer)
    {
        CustomInitializers[typeof(T)] = () => customInitializer();
    }

    /// <summary>
    /// A released T if there is one, otherwise a new one; parented under parent (under the pool
    /// when null), activated, then told through OnPoolGet.
    /// </summary>
    public T Get<T>(GameObject parent) where T : PooledBehaviour
    {
        T pooledObject = null;

        Stack<PooledBehaviour> released;
        if (ReleasedObjects.TryGetValue(typeof(T), out released))
        {
            // Objects destroyed while parked (with the pool, or by their own code) are skipped.
            while (pooledObject == null && released.Count > 0)
            {
                pooledObject = (T)released.Pop();
            }
        }

        if (pooledObject == null)
        {
            Func<object> customInitializer;
            pooledObject = CustomInitializers.TryGetValue(typeof(T), out customInitializer)
                ? (T)customInitializer()
                : UIFactory.CreateWithComponent<T>(parent == null ? gameObject : parent);
        }

        pooledObject.gameObject.SetParent(parent == null ? gameObject : parent);
        pooledObject.gameObject.SetActive(true);
        UsedObjects.Add(pooledObject);
        pooledObject.OnPoolGet();
        return pooledObject;
    }

    /// <summary>
    /// Deactivates the object, parks it under the pool and tells it through OnPoolRelease.
    /// Objects that are not out of this pool (null, or released already) are ignored.
    /// </summary>
    public void Release(PooledBehaviour pooledObject)
    {
        if (pooledObject == null || !UsedObjects.Remove(pooledObject))
        {
            return;
        }

        pooledObject.gameObject.SetActive(false);
        pooledObject.gameObject.SetParent(gameObject);
        pooledObject.OnPoolRelease();

        Stack<PooledBehaviour> released;
        if (!ReleasedObjects.TryGetValue(pooledObject.GetType(), out released))
        {
            released = new Stack<PooledBehaviour>();
            ReleasedObjects[pooledObject.GetType()] = released;
        }
        released.Push(pooledObject);
    }

    /// <summary>
    /// True while the object is out of the pool: taken by Get and not yet released.
    /// </summary>
    public bool IsUsedPooledObject(PooledBehaviour pooledObject)
    {
        return pooledObject != null && UsedObjects.Contains(pooledObject);
    }
}
