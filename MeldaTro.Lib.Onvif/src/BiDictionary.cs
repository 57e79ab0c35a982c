using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace MeldaTro.Lib.Onvif;

/// <summary>
/// A bidirectional dictionary supporting lookup by both keys and values.
/// </summary>
/// <typeparam name="TKey">The key type</typeparam>
/// <typeparam name="TValue">The value type</typeparam>
public class BiDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    where TKey : notnull
    where TValue : notnull
{
    private readonly ConcurrentDictionary<TKey, TValue> _forward = new();
    private readonly ConcurrentDictionary<TValue, TKey> _reverse = new();
    
    /// <summary>
    /// Gets or sets the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key whose value to get or set.</param>
    /// <value>The value associated with the specified key.</value>
    public TValue this[TKey key]
    {
        // Throws KeyNotFoundException when the key is absent, as ConcurrentDictionary does.
        get => _forward[key];
        // Setting a key to a new value removes the old value from the reverse map so each value
        // resolves to exactly one key.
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

            // If the value was already mapped to another key, that key keeps its forward entry;
            // only the reverse side is overwritten.
            _reverse[value] = key;
        }
    }

    /// <summary>
    /// Gets or sets the key associated with the specified value.
    /// </summary>
    /// <param name="key">The value whose key to get or set.</param>
    /// <value>The key associated with the specified value.</value>
    public TKey this[TValue key]
    {
        get => _reverse[key];
        // Mirror of the key setter: here the parameter named key is a value and value is the key.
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

            // As in the other setter, a key previously mapped to another value keeps its old
            // reverse entry.
            _forward[value] = key;
        }
    }

    /// <summary>
    /// Gets a collection containing the keys in the dictionary.
    /// </summary>
    /// <value>A collection containing the keys in the dictionary.</value>
    public ICollection<TKey> Keys => _forward.Keys;

    /// <summary>
    /// Gets a collection containing the values in the dictionary.
    /// </summary>
    /// <value>A collection containing the values in the dictionary.</value>
    public ICollection<TValue> Values => _reverse.Keys;

    /// <summary>
    /// Gets the number of items in the collection.
    /// </summary>
    /// <value>The number of items in the collection.</value>
    public int Count => _forward.Count;

    /// <summary>
    /// Gets a value indicating whether the collection is read-only.
    /// </summary>
    /// <value>true if the collection is read-only; otherwise, false.</value>
    public bool IsReadOnly => false;

    /// <summary>
    /// Adds an item to the collection.
    /// </summary>
    /// <param name="key">The key to add.</param>
    /// <param name="value">The value to add.</param>
    public void Add(TKey key, TValue value)
    {
        // TryAdd leaves an existing entry untouched, so adding a duplicate key or value is
        // silently ignored on that side and the two maps can disagree.
        _forward.TryAdd(key, value);
        _reverse.TryAdd(value, key);
    }

    /// <summary>
    /// Adds an item to the collection.
    /// </summary>
    /// <param name="item">The object to add to the collection.</param>
    public void Add(KeyValuePair<TKey, TValue> item)
    {
        // Keeps the same ignore-on-duplicate behaviour as the two-argument Add.
        Add(item.Key, item.Value);
    }

    /// <summary>
    /// Removes all items from the collection.
    /// </summary>
    public void Clear()
    {
        _forward.Clear();
        _reverse.Clear();
    }

    /// <summary>
    /// Determines whether the collection contains an element with the specified item.
    /// </summary>
    /// <param name="item">The object to find in the collection.</param>
    /// <returns>true if item is in the collection; otherwise, false.</returns>
    public bool Contains(KeyValuePair<TKey, TValue> item)
    {
        // Matches only when both key and value are equal, using the forward map.
        return _forward.Contains(item);
    }

    /// <summary>
    /// Determines whether the collection contains an element with the specified key.
    /// </summary>
    /// <param name="key">The key to find in the collection.</param>
    /// <returns>true if the key is in the collection; otherwise, false.</returns>
    public bool ContainsKey(TKey key)
    {
        return _forward.ContainsKey(key);
    }

    /// <summary>
    /// Removes the first occurrence of a specific object from the collection.
    /// </summary>
    /// <param name="key">The key to remove from the collection</param>
    /// <returns>true if item was successfully removed from the collection; otherwise, false. This method also returns false if item is not found in the original collection.</returns>
    public bool Remove(TKey key)
    {
        // The check and the two removals are separate steps, so concurrent callers can interleave
        // between them.
        if (!_forward.ContainsKey(key))
            return false;
        var value = _forward[key];
        // Reverse side is removed first; Remove(TValue) on the same pair after this step finds
        // nothing and returns false.
        _reverse.TryRemove(value, out _);
        _forward.TryRemove(key, out _);
        return true;
    }

    /// <summary>
    /// Removes the first occurrence of a specific object from the collection.
    /// </summary>
    /// <param name="value">The value to remove from the collection</param>
    /// <returns>true if item was successfully removed from the collection; otherwise, false. This method also returns false if item is not found in the original collection.</returns>
    public bool Remove(TValue value)
    {
        if (!_reverse.ContainsKey(value))
            return false;
        // Looks up the key through the reverse map so both sides of the pair are removed.
        var key = _reverse[value];
        _reverse.TryRemove(value, out _);
        _forward.TryRemove(key, out _);
        return true;
    }

    /// <summary>
    /// Gets the value associated with the specified key.
    /// </summary>
    /// <param name="key">The key whose value to get.</param>
    /// <param name="value">When this method returns, the value associated with the specified key, if the key is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
    /// <returns>true if the object that implements IDictionary contains an element with the specified key; otherwise, false.</returns>
    public bool TryGetValue(TKey key, [MaybeNullWhen(false)] out TValue value)
    {
        return _forward.TryGetValue(key, out value);
    }

    /// <summary>
    /// Reverse lookup counterpart to TryGetValue; returns false when the value is not mapped.
    /// </summary>
    public bool TryGetKey(TValue value, [MaybeNullWhen(false)] out TKey key)
    {
        return _reverse.TryGetValue(value, out key);
    }

    /// <summary>
    /// Returns an enumerator that iterates through the collection.
    /// </summary>
    /// <returns>A <see cref="T:System.Collections.Generic.IEnumerator`1" /> that can be used to iterate through the collection.</returns>
    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return _forward.GetEnumerator();
    }

    /// <summary>
    /// Returns an enumerator that iterates through a collection.
    /// </summary>
    /// <returns>An <see cref="T:System.Collections.IEnumerator" /> object that can be used to iterate through the collection.</returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Copies the elements of the collection to an array, starting at a particular array index.
    /// </summary>
    /// <param name="array">The one-dimensional array that is the destination of the elements copied from collection. The array must have zero-based indexing.</param>
    /// <param name="arrayIndex">The zero-based index in array at which copying begins.</param>
    public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
    {
        ((System.Collections.ICollection)_forward).CopyTo(array, arrayIndex);
    }
    
    /// <summary>
    /// Removes the first occurrence of a specific object from the collection.
    /// </summary>
    /// <param name="item">The object to remove from the collection.</param>
    /// <returns>true if item was successfully removed from the collection; otherwise, false. This method also returns false if item is not found in the original collection.</returns>
    public bool Remove(KeyValuePair<TKey, TValue> item)
    {
        // Always returns false and removes nothing.
        return false;
    }
}
