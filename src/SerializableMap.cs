using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// map with serializable support, which is not provided by Unity3D
/// do not call Map's RebuildMap() in its constructor(Unity3D does not allow).
/// since Map is a generic type, you can use it in any type of unity objects.
/// </summary>
/// <typeparam name="TKey"></typeparam>
/// <typeparam name="TValue"></typeparam>
[Serializable]
public class SerializableMap<TKey, TValue>
        : IDictionary, IDictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    private object _syncRoot;
    /// <summary>
    /// The sorted view is built from the arrays and is not serialized. SortedDictionary needs
    /// comparable keys and throws on a null key.
    /// </summary>
    private SortedDictionary<TKey, TValue> _dict;
    /// <summary>
    /// Parallel arrays of equal length. Slot i holds an entry only when _fills[i] is true; keys in
    /// empty slots are ignored.
    /// </summary>
    [SerializeField][HideInInspector] private TKey[] _keys;
    [SerializeField][HideInInspector] private TValue[] _values;
    [SerializeField][HideInInspector] private bool[] _fills;

    public SerializableMap()
    {
        // Starting capacity is 4 slots.
        this._keys = new TKey[4];
        this._values = new TValue[4];
        this._fills = new bool[4];
        this._dict = new SortedDictionary<TKey, TValue>();
    }


    /// <summary>
    /// Gets the number of the elements capacity this map can contain(before it has to resize).
    /// </summary>
    /// <value>The capacity.</value>
    public int Capacity { get { return this._keys.Length; } }

    /// <summary>
    /// Gets the elements count stored in the map.
    /// </summary>
    /// <value>The count.</value>
    public int Count
    {
        get
        {
            // Scans every slot on each call, and many members call Count.
            int count = 0;
            for (int i = 0; i < this.Capacity; ++i)
            {
                count += _fills[i] ? 1 : 0;
            }
            return count;
        }
    }

    /// <summary>
    /// As the dictionary.(Sorted Dictionary)
    /// ***attention***:if user change the keys in inspector, you should call RebuildDictionary() manually,
    /// or the AsDictionary will not the right one, NEVER change the keys in inspector manually!
    /// (maybe I can provide a custom inspector in the furture to implement this function)
    /// </summary>
    /// <value>As dictionary.</value>
    public SortedDictionary<TKey, TValue> AsDictionary
    {
        get
        {
            // Rebuilds only when the sizes differ. Inspector edits that keep the count the same
            // but change keys are not caught.
            if (this._dict.Count != this.Count)
            {
                this.RebuildDictionary();
            }
            return this._dict;
        }
    }

    /// <summary>
    /// Gets a collection containing the keys in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.Generic.ICollection`1"/> containing the keys in the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/>.
    /// </returns>
    public ICollection<TKey> Keys { get { return this.AsDictionary.Keys; } }

    /// <summary>
    /// Gets a collection containing the values in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.Generic.ICollection`1"/> containing the values in the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/>.
    /// </returns>
    public ICollection<TValue> Values { get { return this.AsDictionary.Values; } }

    /// <summary>
    /// Gets an <see cref="T:System.Collections.ICollection"/> containing the keys of the <see cref="T:System.Collections.IDictionary"/>.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.ICollection"/> containing the keys of the object that implements <see cref="T:System.Collections.IDictionary"/>.
    /// </returns>
    ICollection IDictionary.Keys { get { return (ICollection)this.Keys; } }

    /// <summary>
    /// Gets an <see cref="T:System.Collections.ICollection"/> containing the values of the <see cref="T:System.Collections.IDictionary"/>.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.ICollection"/> containing the values of the object that implements <see cref="T:System.Collections.IDictionary"/>.
    /// </returns>
    ICollection IDictionary.Values { get { return (ICollection)this.Values; } }

    /// <summary>
    /// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.(always false)
    /// </summary>
    /// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false. </returns>
    public bool IsReadOnly { get { return false; } }

    /// <summary>
    /// Gets a value indicating whether the <see cref="T:System.Collections.IDictionary"/> has a fixed size.(always false)
    /// </summary>
    /// <returns>true if the <see cref="T:System.Collections.IDictionary"/> has a fixed size; otherwise, false. </returns>
    public bool IsFixedSize { get { return false; } }

    /// <summary>
    /// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe).(always false)
    /// </summary>
    /// <returns>true if access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe); otherwise, false.</returns>
    public bool IsSynchronized { get { return false; } }

    /// <summary>
    /// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
    /// </summary>
    /// <returns>
    /// An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
    /// </returns>
    public object SyncRoot
    {
        get
        {
            if (this._syncRoot == null)
            {
                // CompareExchange ensures that concurrent first calls all get the same object.
                Interlocked.CompareExchange(ref this._syncRoot, new object(), null);
            }
            return this._syncRoot;
        }
    }

    private static bool IsCompatibleKey(object key)
    {
        if (key == null)
        {
            return false;
        }
        // Null and wrongly typed keys are rejected. The non-generic indexer then returns null, and
        // the non-generic Add, Remove and setter do nothing.
        return (key is TKey);
    }

    /// <summary>
    /// Gets or sets the <see cref="TValue"/> with the specified key.
    /// </summary>
    /// <value></value>
    public object this[object key]
    {
        get
        {
            if (IsCompatibleKey(key))
            {
                return this[(TKey)key];
            }
            return null;
        }
        set
        {
            if (IsCompatibleKey(key))
            {
                try
                {
                    // A value of the wrong type throws InvalidCastException.
                    this[(TKey)key] = (TValue)value;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the element with the specified key, very fast value retriving.
    /// </summary>
    /// <value></value>
    public TValue this[TKey key]
    {
        get
        {
            // Reads through the sorted view, so a missing key throws KeyNotFoundException.
            return this.AsDictionary[key];
        }
        set
        {
            // Linear scan: an existing key is updated in place, otherwise it is inserted.
            int index = this.IndexOf(key);
            if (this.IsIndexValid(index))
            {
                this._values[index] = value;
                this._fills[index] = true;
                this._dict[key] = value;
            }
            else
            {
                this.InsertKeyValue(key, value);
            }
        }
    }

    /// <summary>
    /// Rebuild the dictionary.
    /// </summary>
    public void RebuildDictionary()
    {
        // The arrays are the source of truth. A key that is live in two slots makes Add throw
        // ArgumentException.
        this._dict.Clear();
        for (int i = 0; i < this.Capacity; ++i)
        {
            if (!this._fills[i])
                continue;
            this._dict.Add(this._keys[i], this._values[i]);
        }
    }

    /// <summary>
    /// Adds the specified key and value to the dictionary.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <param name="value">The value.</param>
    public void Add(TKey key, TValue value)
    {
        // An existing key is left unchanged, without an exception.
        int index = this.IndexOf(key);
        if (!this.IsIndexValid(index))
        {
            this.InsertKeyValue(key, value);
        }
    }

    /// <summary>
    /// Removes the element with the specified key from the <see cref="T:System.Collections.Generic.IDictionary`2"/>.
    /// </summary>
    /// <returns>
    /// true if the element is successfully removed; otherwise, false.  This method also returns false if <paramref name="key"/> was not found in the original <see cref="T:System.Collections.Generic.IDictionary`2"/>.
    /// </returns>
    public bool Remove(TKey key)
    {
        int index = this.IndexOf(key);
        if (this.IsIndexValid(index))
        {
            // The slot becomes a hole. Later inserts reuse the first free slot, so slot order is
            // not insertion order.
            this._keys[index] = default(TKey);
            this._values[index] = default(TValue);
            this._fills[index] = false;
            this._dict.Remove(key);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
    /// </summary>
    /// <returns>
    /// true if <paramref name="item"/> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
    /// </returns>
    /// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param><exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.</exception>
    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        // Removes only when both key and value match.
        return this.Contains(item) && this.Remove(item.Key);
    }

    /// <summary>
    /// Determines whether the <see cref="T:System.Collections.Generic.IDictionary`2"/> contains an element with the specified key.
    /// </summary>
    /// <returns>
    /// true if the <see cref="T:System.Collections.Generic.IDictionary`2"/> contains an element with the key; otherwise, false.
    /// </returns>
    /// <param name="key">The key to locate in the <see cref="T:System.Collections.Generic.IDictionary`2"/>.</param><exception cref="T:System.ArgumentNullException"><paramref name="key"/> is null.</exception>
    public bool ContainsKey(TKey key)
    {
        return this.AsDictionary.ContainsKey(key);
    }

    /// <summary>
    /// Gets the value associated with the specified key.
    /// </summary>
    /// <returns>
    /// true if the object that implements <see cref="T:System.Collections.Generic.IDictionary`2"/> contains an element with the specified key; otherwise, false.
    /// </returns>
    /// <param name="key">The key whose value to get.</param><param name="value">When this method returns, the value associated with the specified key, if the key is found; otherwise, the default value for the type of the <paramref name="value"/> parameter. This parameter is passed uninitialized.</param>
    /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="key"/> is null.</exception>
    public bool TryGetValue(TKey key, out TValue value)
    {
        return this.AsDictionary.TryGetValue(key, out value);
    }

    /// <summary>
    /// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
    /// </summary>
    /// <returns>
    /// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
    /// </returns>
    /// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        TValue value;
        // Reads _dict directly, without the rebuild check that AsDictionary does.
        if (this._dict.TryGetValue(item.Key, out value))
        {
            return value.Equals(item.Value);
        }
        return false;
    }

    /// <summary>
    /// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
    /// </summary>
    /// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
    public void Add(KeyValuePair<TKey, TValue> item)
    {
        int index = this.IndexOf(item.Key);
        if (!this.IsIndexValid(index))
        {
            this.InsertKeyValue(item.Key, item.Value);
        }
    }

    /// <summary>
    /// clear all the elements from the dictionary.
    /// </summary>
    public void Clear()
    {
        // An empty map returns early. Capacity is kept either way.
        if (this.Count <= 0)
            return;

        Array.Clear(this._keys, 0, this.Capacity);
        Array.Clear(this._values, 0, this.Capacity);
        Array.Clear(this._fills, 0, this.Capacity);
        this._dict.Clear();
    }

    /// <summary>
    /// Copies to.
    /// </summary>
    /// <param name="array">The array.</param>
    /// <param name="arrayIndex">Index of the array.</param>
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        if (array == null)
        {
            throw new ArgumentNullException("array");
        }
        // arrayIndex may equal array.Length when there is nothing to copy.
        if (arrayIndex < 0 || arrayIndex > array.Length)
        {
            throw new ArgumentOutOfRangeException( string.Format( "index = {0} array.Length = {1}", arrayIndex, array.Length ) );
        }
        if (array.Length - arrayIndex < this.Count)
        {
            throw new ArgumentException( string.Format( "The number of elements in the dictionary ({0}) is greater than the available space from index to the end of the destination array {1}.", this.Count, array.Length));
        }

        for( int i = 0; i < this.Capacity; ++i )
        {
            if( !this._fills[i] )
                continue;
            // Copies in slot order, while enumeration yields sorted key order.
            array[arrayIndex++] = new KeyValuePair<TKey, TValue>(this._keys[i], this._values[i]);
        }
    }

    private void InsertKeyValue(TKey k, TValue v)
    {
        // Grows only when every slot is filled.
        if (this.Count == this.Capacity)
        {
            this.Resize();
        }

        // Takes the first free slot, which may be a hole left by Remove.
        for (int i = 0; i < this.Capacity; ++i)
        {
            if (!this._fills[i])
            {
                this._keys[i] = k;
                this._values[i] = v;
                this._fills[i] = true;
                // Throws if the sorted view already holds this key or the key is null.
                this._dict.Add(k, v);
                return;
            }
        }
    }

    private bool IsIndexValid(int index)
    {
        return index >= 0 && index < this.Capacity;
    }

    /// <summary>
    /// Implementation of IEnumerable
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>
    /// A <see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.
    /// </returns>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return this.AsDictionary.GetEnumerator();
    }

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
    /// </returns>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.AsDictionary.GetEnumerator();
    }


    private bool CanIndexBeFilled(int index)
    {
        return index >= 0 && index < this.Capacity && !this._fills[index];
    }

    private int IndexOf(TKey key)
    {
        for (int i = 0; i < this.Capacity; ++i)
        {
            if (this._fills[i])
            {
                // Linear scan with the stored key's Equals. A null key held in a filled slot
                // throws here.
                if (this._keys[i].Equals(key))
                {
                    return i;
                }
            }
        }
        return -1;
    }

    private void Resize()
    {
        // Called only when full, so this doubles the capacity: 4 slots become 8.
        this.Resize((this.Count) * 2);
    }

    private void Resize(int newSize)
    {
        TKey[] _newKeys = new TKey[newSize];
        TValue[] _newValues = new TValue[newSize];
        Boolean[] _newFills = new bool[newSize];
        
        // Since Resize runs only when full, Count equals the old capacity and every slot is
        // copied.
        Array.Copy(this._keys, 0, _newKeys, 0, this.Count);
        Array.Copy(this._values, 0, _newValues, 0, this.Count);
        Array.Copy(this._fills, 0, _newFills, 0, this.Count);
        
        this._keys = _newKeys;
        this._values = _newValues;
        this._fills = _newFills;
    }

    /// <summary>
    /// the function will be called before each serialization,
    /// currently we do not use it.
    /// </summary>
    public void OnBeforeSerialize()
    {
    }

    /// <summary>
    /// the method will be called after the unity3d deserialized all the 
    /// serialized field, rebuild dictionay here.
    /// </summary>
    public void OnAfterDeserialize()
    {
        // Unity has filled the arrays before this runs. The rebuild makes the sorted view match
        // the saved slots.
        this.RebuildDictionary();
    }

    /// <summary>
    /// the add method for dynamic invoke
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void Add(object key, object value)
    {
        if (IsCompatibleKey(key))
        {
            try
            {
                this.Add((TKey)key, (TValue)value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    /// <summary>
    /// the function for dynamic use
    /// </summary>
    /// <param name="key"></param>
    /// <returns>true if the map contains the key, false otherwise.</returns>
    public bool Contains(object key)
    {
        if (IsCompatibleKey(key))
        {
            return this.ContainsKey((TKey)key);
        }
        return false;
    }

    /// <summary>
    /// Returns an <see cref="T:System.Collections.IDictionaryEnumerator"/> object for the <see cref="T:System.Collections.IDictionary"/> object.
    /// </summary>
    /// <returns>
    /// An <see cref="T:System.Collections.IDictionaryEnumerator"/> object for the <see cref="T:System.Collections.IDictionary"/> object.
    /// </returns>
    IDictionaryEnumerator IDictionary.GetEnumerator()
    {
        // The SortedDictionary enumerator also serves as the IDictionaryEnumerator.
        return this.AsDictionary.GetEnumerator();
    }

    /// <summary>
    /// Removes the element with the specified key from the <see cref="T:System.Collections.IDictionary"/> object.
    /// </summary>
    /// <param name="key">The key of the element to remove.</param>
    public void Remove(object key)
    {
        if (IsCompatibleKey(key))
        {
            this.Remove((TKey)key);
        }
    }

    /// <summary>
    /// Copies to.
    /// </summary>
    /// <param name="array">The array.</param>
    /// <param name="index">The index.</param>
    public void CopyTo(Array array, int index)
    {
        // An array of another element type becomes null here, so the typed CopyTo throws
        // ArgumentNullException.
        var a = array as KeyValuePair<TKey, TValue>[];
        try
        {
            this.CopyTo(a, index);
        }
        catch (Exception ex)
        {
            throw ex;
        }
    }
}
