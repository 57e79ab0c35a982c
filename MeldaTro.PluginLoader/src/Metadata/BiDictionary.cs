/*
 * Two-way map that keeps a forward and a reverse ConcurrentDictionary mirrored, so a value can be
 * found from its key and a key from its value. The indexers replace existing pairs and clear the
 * old opposite entry. Add inserts only where a side has no entry yet, and both Remove overloads
 * delete from both sides. Enumeration, Count and Contains read the forward side alone.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace MeldaTro.PluginLoader.Metadata;

public class BiDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    where TKey : notnull
    where TValue : notnull
{
    private readonly ConcurrentDictionary<TKey, TValue> _forward = new();
    private readonly ConcurrentDictionary<TValue, TKey> _reverse = new();

    public TValue this[TKey key]
    {
        get => _forward[key];
        // Example: with a→1 stored, setting this[a] = 2 leaves forward a→2, drops reverse 1 and
        // adds reverse 2→a.
        set
        {
            if (_forward.ContainsKey(key))
            {
                var oldValue = _forward[key];
                _forward[key] = value;
                _reverse.TryRemove(oldValue, out _);
            }
            else
            {
                _forward.TryAdd(key, value);
            }

            _reverse[value] = key;
        }
    }

    public TKey this[TValue key]
    {
        get => _reverse[key];
        // Mirrors the key indexer: the value side is written first, and the previous key's forward
        // entry is removed before the new forward pair is stored.
        set
        {
            if (_reverse.ContainsKey(key))
            {
                var oldKey = _reverse[key];
                _reverse[key] = value;
                _forward.TryRemove(oldKey, out _);
            }
            else
            {
                _reverse.TryAdd(key, value);
            }

            _forward[value] = key;
        }
    }

    public ICollection<TKey> Keys => _forward.Keys;
    /// <summary>
    /// Values are read from the reverse side's keys, which hold the same set as the forward values
    /// while the two sides agree.
    /// </summary>
    public ICollection<TValue> Values => _reverse.Keys;
    public int Count => _forward.Count;
    public bool IsReadOnly => false;

    /// <summary>
    /// TryAdd ignores a duplicate silently and each side is checked on its own, so adding an
    /// existing key or value neither throws nor replaces.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        _forward.TryAdd(key, value);
        _reverse.TryAdd(value, key);
    }

    public void Add(KeyValuePair<TKey, TValue> item)
    {
        Add(item.Key, item.Value);
    }

    public void Clear()
    {
        _forward.Clear();
        _reverse.Clear();
    }

    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        return _forward.Contains(item);
    }

    public bool ContainsKey(TKey key)
    {
        return _forward.ContainsKey(key);
    }

    /// <summary>
    /// Returns false without change when the key is absent; otherwise the value is read first so
    /// that its reverse entry can be found and removed.
    /// </summary>
    public bool Remove(TKey key)
    {
        if (!_forward.ContainsKey(key)) return false;

        var val = _forward[key];
        _reverse.TryRemove(val, out _);
        _forward.TryRemove(key, out _);

        return true;
    }

    /// <summary>
    /// Works like removal by key, but starts from the reverse side and uses the stored key to clear
    /// the forward entry.
    /// </summary>
    public bool Remove(TValue value)
    {
        if (!_reverse.ContainsKey(value)) return false;

        var key = _reverse[value];
        _reverse.TryRemove(value, out _);
        _forward.TryRemove(key, out _);

        return true;
    }

    public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value)
    {
        return _forward.TryGetValue(key, out value);
    }

    public bool TryGetKey(TValue value, [MaybeNullWhen(false)] out TKey key)
    {
        return _reverse.TryGetValue(value, out key);
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return _forward.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Copies the forward pairs through the non-generic ICollection interface that
    /// ConcurrentDictionary implements.
    /// </summary>
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        ((System.Collections.ICollection)_forward).CopyTo(array, arrayIndex);
    }

    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        return false;
    }
}
