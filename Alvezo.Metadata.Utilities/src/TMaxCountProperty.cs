/*
 * Counts how often each value was reported and returns the most frequent one, or the default while
 * nothing was recorded. Ties go to the value reported most recently. Update casts one vote and
 * reports whether the leading value changed.
 */
using System.Collections.Concurrent;
using System.Linq;

namespace Alvezo.Metadata.Utilities;

public class TMaxCountProperty<T> where T : IEquatable<T>
{
    public TMaxCountProperty(T defaultValue)
    {
        _defaultValue = defaultValue;
        _objectCount = new ConcurrentDictionary<T, (int Count, int LastUpdate)>();
    }
    private T _defaultValue;
    private readonly ConcurrentDictionary<T, (int Count, int LastUpdate)> _objectCount;
    private int _updateCount = 0;

    public bool HasValue()
    {
        return !_objectCount.IsEmpty;
    }

    public T GetValue()
    {
        if (_objectCount.IsEmpty)
            return _defaultValue;

        // Example: {a: count 2, last 3; b: count 2, last 5} yields b because its latest vote came
        // later.
        return _objectCount
                .OrderByDescending(x => x.Value.Count)
                .ThenByDescending(x => x.Value.LastUpdate)
                .First().Key;
    }

    public bool Update(T value)
    {

        var oldValue=GetValue();


        _objectCount.AddOrUpdate(value,
            _ => (Count: 1, LastUpdate: Interlocked.Increment(ref _updateCount)),
            (k, v) => (Count: v.Count + 1, LastUpdate: Interlocked.Increment(ref _updateCount)));

        // Compares against the leader before the vote, so a first vote equal to the default, such
        // as false on a bool holder, returns false.
        return !oldValue!.Equals(GetValue());
    }
}
