using System.Collections.Generic;

/// <summary>
/// A component that keeps released objects per key and hands one out again for the same key
/// before creating a new one. Subclasses create the objects and say what happens to them when
/// they are handed out and taken back.
/// </summary>
internal abstract class ObjectPool<TKey, T> : ExtendedBehaviour where T : class
{
    private readonly Dictionary<TKey, Stack<T>> ReleasedObjects = new Dictionary<TKey, Stack<T>>();

    /// <summary>
    /// The key each object out of the pool was got with, so Release knows where it goes back.
    /// </summary>
    private readonly Dictionary<T, TKey> UsedObjectKeys = new Dictionary<T, TKey>();

    protected abstract T CreateObject(TKey key);

    /// <summary>
    /// Runs on every object handed out, new or reused.
    /// </summary>
    protected virtual void ObjectCreatedOrReused(T obj)
    {
    }

    protected virtual void ObjectReleased(T obj)
    {
    }

    public T Get(TKey key)
    {
        Stack<T> released;
        T obj = ReleasedObjects.TryGetValue(key, out released) && released.Count > 0
            ? released.Pop()
            : CreateObject(key);

        UsedObjectKeys[obj] = key;
        ObjectCreatedOrReused(obj);
        return obj;
    }

    /// <summary>
    /// Objects that are not out of this pool are ignored.
    /// </summary>
    public void Release(T obj)
    {
        TKey key;
        if (obj == null || !UsedObjectKeys.TryGetValue(obj, out key))
        {
            return;
        }

        UsedObjectKeys.Remove(obj);

        Stack<T> released;
        if (!ReleasedObjects.TryGetValue(key, out released))
        {
            released = new Stack<T>();
            ReleasedObjects[key] = released;
        }
        released.Push(obj);

        ObjectReleased(obj);
    }
}
