using System.Collections.Generic;
using UnityEngine;

public static class ListExtend
{
    /// <summary>
    /// A random element, each equally likely; the default value for an empty list.
    /// </summary>
    public static T GetRandomElement<T>(this List<T> _list)
    {
        if (_list.Count == 0)
        {
            return default(T);
        }
        return _list[Random.Range(0, _list.Count)];
    }

    /// <summary>
    /// Cuts the list to size, or fills it up to size with element; the first items are kept.
    /// </summary>
    public static void Resize<T>(this List<T> _list, int size, T element = default(T))
    {
        if (_list.Count > size)
        {
            _list.RemoveRange(size, _list.Count - size);
        }
        while (_list.Count < size)
        {
            _list.Add(element);
        }
    }
}
