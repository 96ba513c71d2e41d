/*
 * Wraps a SortedDictionary so Unity can serialize it, keyed by int in IdMap and by string in
 * NameMap. Unity does not serialize dictionaries, so OnBeforeSerialize copies the values into the
 * serialized _elements array in ascending key order. OnAfterDeserialize rebuilds the dictionary,
 * asking each element for its own key through GetId or GetName. Only values are persisted, so
 * after a round trip every key equals the element's own id or name, even if Add was given a
 * different key.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


[Serializable]
public class IdMap<T> : ISerializationCallbackReceiver where T : IIdentified
{
    /// <summary>
    /// Not serialized itself; its contents survive only by being copied through _elements, and its
    /// sorted order fixes the order of that array.
    /// </summary>
    private SortedDictionary<int, T> _dictionary;
    public IdMap()
    {
        _dictionary = new SortedDictionary<int, T>();
    }

    public SortedDictionary<int, T> AsDictionary => _dictionary;

    public bool ContainsKey(int key)
    {
        return _dictionary.ContainsKey(key);
    }

    public T this[int key]
    {
        get { return _dictionary[key]; }
        set { _dictionary[key] = value; }
    }

    /// <summary>
    /// Holds values only; the keys are recomputed from the elements when loading.
    /// </summary>
    [SerializeField, HideInInspector]
    private T[] _elements;

    public void OnBeforeSerialize()
    {
        _elements = new T[_dictionary.Count];
        int index = 0;
        foreach (var kv in _dictionary)
        {
            _elements[index] = kv.Value;
            index++;
        }
    }

    public void OnAfterDeserialize()
    {
        // Cleared first so entries from before loading do not survive. Add throws if two stored
        // elements report the same id.
        _dictionary.Clear();
        foreach (var ele in _elements)
        {
            _dictionary.Add(ele.GetId(), ele);
        }
    }

    public void Clear()
    {
        _dictionary.Clear();
    }
    public void Add(int key, T value)
    {
        _dictionary.Add(key, value);
    }
    public void Add(KeyValuePair<int, T> item)
    {
        _dictionary.Add(item.Key, item.Value);
    }
    public void Remove(int key)
    {
        _dictionary.Remove(key);
    }
}


[Serializable]
public class NameMap<T> : ISerializationCallbackReceiver where T : INamed
{
    private SortedDictionary<string, T> _dictionary;
    public NameMap()
    {
        _dictionary = new SortedDictionary<string, T>();
    }

    public SortedDictionary<string, T> AsDictionary => _dictionary;

    public bool ContainsKey(string key)
    {
        return _dictionary.ContainsKey(key);
    }

    public T this[string key]
    {
        get { return _dictionary[key]; }
        set { _dictionary[key] = value; }
    }

    [SerializeField, HideInInspector]
    private T[] _elements;
    public void OnAfterDeserialize()
    {
        _dictionary.Clear();
        foreach (var ele in _elements)
        {
            // As in IdMap, a repeated name throws here, and so would a null name, since
            // SortedDictionary rejects null keys.
            _dictionary.Add(ele.GetName(), ele);
        }
    }

    public void OnBeforeSerialize()
    {
        _elements = new T[_dictionary.Count];
        int index = 0;
        foreach (var kv in _dictionary)
        {
            _elements[index] = kv.Value;
            index++;
        }
    }

    public void Clear()
    {
        _dictionary.Clear();
    }
    public void Add(string key, T value)
    {
        _dictionary.Add(key, value);
    }
    public void Add(KeyValuePair<string, T> item)
    {
        _dictionary.Add(item.Key, item.Value);
    }
    public void Remove(string key)
    {
        _dictionary.Remove(key);
    }
}
