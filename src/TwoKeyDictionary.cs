using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs key1 and key2 one-to-one. The value is stored only under key1, so a lookup by key2 first
/// maps it to key1.
/// </summary>
public class TwoKeyDictionary<Tkey1, TKey2, TValue> : IEnumerable<KeyValuePair<Tkey1, TValue>> {
    private Dictionary<Tkey1, TKey2> _key1_2_map = new Dictionary<Tkey1, TKey2>();
    private Dictionary<TKey2, Tkey1> _key2_1_map = new Dictionary<TKey2, Tkey1>();
    private Dictionary<Tkey1, TValue> _key1_Value_map = new Dictionary<Tkey1, TValue>();

    /// <summary>
    /// 数量 Count
    /// </summary>
    public int Count {
        get { return _key1_2_map.Count; }
    }

    /// <summary>
    /// 第一个键列表 KeysOfKey1
    /// </summary>
    public ICollection<Tkey1> Keys1 {
        get { return _key1_2_map.Keys; }
    }

    /// <summary>
    /// 第二个键列表 KeysOfKey2
    /// </summary>
    public ICollection<TKey2> Keys2 {
        get { return _key2_1_map.Keys; }
    }

    /// <summary>
    /// 值列表 ValuesOfTheKeys
    /// </summary>
    public ICollection<TValue> Values {
        get { return _key1_Value_map.Values; }
    }

    /// <summary>
    /// Returns true if they are contains the specified key1.
    /// </summary>
    /// <returns><c>true</c>, if key1 was containsed, <c>false</c> otherwise.</returns>
    /// <param name="key1">Key1.</param>
    public bool ContainsKey1(Tkey1 key1) {
        return _key1_2_map.ContainsKey(key1);
    }

    /// <summary>
    /// Returns true if they are contains the specified key2.
    /// </summary>
    /// <returns><c>true</c>, if key2 was containsed, <c>false</c> otherwise.</returns>
    /// <param name="key2">Key2.</param>
    public bool ContainsKey2(TKey2 key2) {
        return _key2_1_map.ContainsKey(key2);
    }

    /// <summary>
    /// Add the specified key1, key2 and value.
    /// </summary>
    /// <param name="key1">Key1.</param>
    /// <param name="key2">Key2.</param>
    /// <param name="value">Value.</param>
    public bool Add(Tkey1 key1, TKey2 key2, TValue value) {
        // A pair is rejected when either key is already present. This keeps both key maps the same
        // size and exact inverses of each other.
        if (ContainsKey1(key1) || ContainsKey2(key2)) {
            return false;
        }
        _key1_2_map.Add(key1, key2);
        _key2_1_map.Add(key2, key1);
        _key1_Value_map.Add(key1, value);
        return true;
    }

    /// <summary>
    /// Gets the by key1.
    /// </summary>
    /// <returns>The by key1.</returns>
    /// <param name="key1">Key1.</param>
    public TValue GetByKey1(Tkey1 key1) {
        // Throws KeyNotFoundException when key1 is absent.
        return _key1_Value_map[key1];
    }

    /// <summary>
    /// Gets the by key2.
    /// </summary>
    /// <returns>The by key2.</returns>
    /// <param name="key2">Key2.</param>
    public TValue GetByKey2(TKey2 key2) {
        // Two lookups: key2 to key1, then key1 to value. A missing key2 throws
        // KeyNotFoundException at the first one.
        return _key1_Value_map[_key2_1_map[key2]];
    }

    /// <summary>
    /// Removes the by key1.
    /// </summary>
    /// <returns><c>true</c>, if by key1 was removed, <c>false</c> otherwise.</returns>
    /// <param name="key1">Key1.</param>
    public bool RemoveByKey1(Tkey1 key1) {
        if (ContainsKey1(key1)) {
            // key2 has to be read before key1's entry goes, because this map is the only way from
            // key1 to key2.
            TKey2 key2 = _key1_2_map[key1];
            _key1_2_map.Remove(key1);
            _key2_1_map.Remove(key2);
            _key1_Value_map.Remove(key1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the by key2.
    /// </summary>
    /// <returns><c>true</c>, if by key2 was removed, <c>false</c> otherwise.</returns>
    /// <param name="key2">Key2.</param>
    public bool RemoveByKey2(TKey2 key2) {
        if (ContainsKey2(key2)) {
            // Removal by key2 goes through RemoveByKey1, so all three maps are always cleared in
            // the same way.
            return RemoveByKey1(_key2_1_map[key2]);
        }
        return false;
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear() {
        _key1_2_map.Clear();
        _key2_1_map.Clear();
        _key1_Value_map.Clear();
    }

    /// <summary>
    /// Implementation of IEnumerable
    /// </summary>
    /// <returns>The enumerator.</returns>
    public IEnumerator<KeyValuePair<Tkey1, TValue>> GetEnumerator() {
        // Yields key1 and value pairs only. key2 is not part of the items.
        return _key1_Value_map.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
        return this.GetEnumerator();
    }
}
