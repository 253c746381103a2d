/*
 * Persists a list of strings in Unity's PlayerPrefs, keeping the element count under the list name
 * plus "_Count" and each element under the list name followed by its decimal index. Every public
 * operation reads the count from storage on each call, so nothing is cached in memory. Insert and
 * RemoveAt shift element keys so indices stay contiguous from 0 to count-1. The private helpers at
 * the end build the keys and do every write.
 */
using System;
using UnityEngine;

static class PlayerPrefsStringList
{
    public static int GetCount(string listName)
    {
        // A list that was never written has no count key, and PlayerPrefs.GetInt then returns 0,
        // so it reads as empty.
        return PlayerPrefs.GetInt(GetCountKey(listName));
    }
    public static string Get(string listName, int index)
    {
        if (index < 0 || index >= GetCount(listName))
            throw new ArgumentOutOfRangeException();
        return PlayerPrefs.GetString(GetKey(listName, index));
    }
    public static void Set(string listName, int index, string value)
    {
        if (index < 0 || index >= GetCount(listName))
            throw new ArgumentOutOfRangeException();
        SetUnsafe(listName, index, value);
    }
    public static void Add(string listName, string item)
    {
        int length = GetCount(listName);
        // Writes at index count, one past the last element, before raising the count; with count 3
        // the item goes to index 3 and the count becomes 4.
        SetUnsafe(listName, length, item);
        SetCount(listName, length + 1);
    }
    public static void Clear(string listName)
    {
        // Deletes every element key first; the count read each pass stays fixed until the final
        // SetCount.
        for (int i = 0; i < GetCount(listName); i++)
            DeleteKey(listName, i);
        SetCount(listName, 0);
    }
    public static bool Contains(string listName, string item)
    {
        for (int i = 0; i < GetCount(listName); i++)
            if (Get(listName, i) == item)
                return true;
        return false;
    }
    public static int IndexOf(string listName, string item)
    {
        // Linear scan with ordinal string equality that returns the first match, so Remove deletes
        // only the first occurrence.
        for (int i = 0; i < GetCount(listName); i++)
            if (Get(listName, i) == item)
                return i;
        return -1;
    }
    public static void Insert(string listName, int index, string item)
    {
        int count = GetCount(listName);
        // Unlike Get and Set, index may equal count here, which appends.
        if (index < 0 || index > count)
            throw new ArgumentOutOfRangeException();
        // Shifts back to front so each element is copied before its key is overwritten: with count
        // 3 and index 1, element 2 moves to 3, then 1 to 2, then the new item lands at 1 and the
        // count becomes 4.
        for (int i = count - 1; i >= index; i--)
            SetUnsafe(listName, i + 1, Get(listName, i));
        SetUnsafe(listName, index, item);
        SetCount(listName, count + 1);
    }
    public static bool Remove(string listName, string item)
    {
        int index = IndexOf(listName, item);
        if (index != -1)
        {
            RemoveAt(listName, index);
            return true;
        }
        return false;
    }
    public static void RemoveAt(string listName, int index)
    {
        int count = GetCount(listName);
        if (index < 0 || index >= count)
            throw new ArgumentOutOfRangeException();
        // Shifts later elements forward one slot, then deletes the now duplicated last key: with
        // count 4 and index 1, 2 moves to 1, 3 to 2, key 3 is deleted and the count becomes 3.
        for (int i = index; i < count - 1; i++)
            SetUnsafe(listName, i, Get(listName, i + 1));
        DeleteKey(listName, count - 1);
        SetCount(listName, count - 1);
    }

    private static void SetCount(string listName, int count)
    {
        PlayerPrefs.SetInt(GetCountKey(listName), count);
    }
    /// <summary>
    /// Writes without a bounds check; Add and Insert use it to fill slots at or past the current
    /// count.
    /// </summary>
    private static void SetUnsafe(string listName, int index, string value)
    {
        PlayerPrefs.SetString(GetKey(listName, index), value);
    }
    private static string GetCountKey(string listName)
    {
        return listName + "_Count";
    }
    private static string GetKey(string listName, int index)
    {
        return listName + index;
    }
    private static void DeleteKey(string listName, int index)
    {
        PlayerPrefs.DeleteKey(GetKey(listName, index));
    }
}
