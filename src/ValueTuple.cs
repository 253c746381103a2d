using System;

/// <summary>
/// A simple pair of values, hashed by its first item.
/// </summary>
internal struct ValueTuple<U, V>
{
    public U Item1;
    public V Item2;

    public ValueTuple(U item1, V item2)
    {
        Item1 = item1;
        Item2 = item2;
    }

    /// <summary>
    /// Only Item1 feeds the hash, so keys sharing a factory fall into one bucket. Equality still
    /// uses the default struct comparison of both fields.
    /// </summary>
    public override int GetHashCode()
    {
        return Item1.GetHashCode();
    }
}
