using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that the asset loader can fill: the items live in the public field "list", so a config
/// asset writes it as {"list": [...]}.
/// </summary>
[Serializable]
public class SerializableList<T> : IEnumerable<T>
{
    public List<T> list = new List<T>();

    public int Count
    {
        get { return list.Count; }
    }

    public T this[int index]
    {
        get { return list[index]; }
        set { list[index] = value; }
    }

    public bool Contains(T item)
    {
        return list.Contains(item);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return list.GetEnumerator();
    }
}
