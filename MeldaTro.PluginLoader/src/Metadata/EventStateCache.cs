/*
 * Tracks changes in event state. Converters append source and state text to the current key and
 * value builders, and CacheKeyValue stores SHA-256 hashes of a key and its value, reporting
 * whether the same key already held the same value. Each stored hash is queued with its UTC time,
 * and a timer that fires every expiry period removes entries older than that period.
 * ClearCurrentKeyValue must run between events, or the next event's text is appended to the
 * previous one's.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

namespace MeldaTro.PluginLoader.Metadata;

public class EventStateCache : IDisposable
{
    private readonly TimeSpan _expiryTime;

    private readonly Timer _timer;
    private readonly ConcurrentDictionary<byte[], byte[]> _cache = new(ByteArrayComparer.Default);
    private readonly ConcurrentQueue<(byte[], DateTimeOffset)> _queue = new();

    private readonly StringBuilder _currentKey = new();
    private readonly StringBuilder _currentValue = new();

    public EventStateCache(TimeSpan expiryTime)
    {
        _expiryTime = expiryTime;
        // The first tick comes after one expiry period and then every period, so an entry lasts at
        // least one period and is removed within about two.
        _timer = new Timer(Cleanup, null, expiryTime, expiryTime);
    }

    private class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public static readonly ByteArrayComparer Default = new();

        public bool Equals(byte[]? x, byte[]? y)
        {
            // A null on either side makes the pair unequal, even when both are null.
            if (x == null || y == null)
                return false;

            if (x.Length != y.Length)
                return false;

            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i])
                    return false;
            }

            return true;
        }

        public int GetHashCode(byte[] obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            unchecked
            {
                int hash = 17;
                foreach (byte b in obj)
                {
                    // Example: [1, 2] hashes to (17*31+1)*31+2 = 16370; overflow wraps silently
                    // under unchecked.
                    hash = hash * 31 + b;
                }

                return hash;
            }
        }
    }

    public string Key => _currentKey.ToString();
    public string Value => _currentValue.ToString();

    public void AppendToKey(string parameter)
    {
        _currentKey.Append(parameter);
    }
    
    public void AppendToValue(string parameter)
    {
        _currentValue.Append(parameter);
    }

    public void AddToCache(byte[] key, byte[] value)
    {
        // TryAdd keeps any existing value for the same key, but a new timestamp is queued anyway.
        _cache.TryAdd(key, value);
        _queue.Enqueue((key, DateTimeOffset.UtcNow));
    }

    public void ClearCurrentKeyValue()
    {
        _currentKey.Clear();
        _currentValue.Clear();
    }

    private void Cleanup(object? state)
    {
        var cutoffTime = DateTimeOffset.UtcNow - _expiryTime;

        // The queue is in enqueue order, so its times ascend and the loop can stop at the first
        // entry that is not yet past the cutoff.
        while (_queue.TryPeek(out var next) && next.Item2 < cutoffTime)
        {
            _queue.TryDequeue(out next);
            _cache.TryRemove(next.Item1, out _);
        }
    }
    
    private static byte[] ComputeHash(string input)
    {
        using var sha256 = SHA256.Create();
        return sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
    }
    
    public bool CacheKeyValue(string key, string value)
    {
        var keyHash = ComputeHash(key);
        var valueHash = ComputeHash(value);

        // True means this key's state is unchanged since it was last cached.
        if (_cache.TryGetValue(keyHash, out var previousValue) && ByteArrayComparer.Default.Equals(previousValue, valueHash))
        {
            return true;
        }

        // Example: caching ("cam1", "true") returns false because the key is new, ("cam1",
        // "false") returns false because the value changed and stores the new hash, and a repeat
        // of ("cam1", "false") returns true.
        _cache.AddOrUpdate(keyHash, valueHash, (k, v) => valueHash);
        _cache.TryAdd(keyHash, valueHash);
        _queue.Enqueue((keyHash, DateTimeOffset.UtcNow));
        return false;
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        _timer.Dispose();
    }
}
