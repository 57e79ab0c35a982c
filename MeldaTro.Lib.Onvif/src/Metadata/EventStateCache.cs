/*
 * Tracks which event states have already been seen. Converters build a key and a value for the
 * current event in two string builders, and CacheKeyValue hashes both with SHA-256 to report
 * whether the key already maps to the same value. A timer drops entries older than the expiry
 * time, and ClearCurrentKeyValue resets the builders between events.
 */
using System.Security.Cryptography;
using System.Text;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace MeldaTro.Lib.Onvif.Metadata;

public class EventStateCache : IDisposable
{
    /// <summary>
    /// Keys are byte arrays, so the content comparer is needed; with default reference equality a
    /// freshly computed hash would never find its stored twin.
    /// </summary>
    private readonly ConcurrentDictionary<byte[], byte[]> _cache = new ConcurrentDictionary<byte[], byte[]>(new ByteArrayComparer());
    /// <summary>
    /// Pairs each stored key with its UTC insertion time, oldest first, so Cleanup can stop at the
    /// first entry that is still fresh.
    /// </summary>
    private readonly ConcurrentQueue<(byte[], DateTime)> _queue = new ConcurrentQueue<(byte[], DateTime)>();
    private readonly TimeSpan _expiryTime;
    private readonly Timer _timer;

    private readonly StringBuilder _currentKey = new StringBuilder();
    private readonly StringBuilder _currentValue = new StringBuilder();

    public string Key
    {
        get { return _currentKey.ToString(); }
    }

    public string Value
    {
        get { return _currentValue.ToString(); }
    }

    public EventStateCache(TimeSpan expiryTime)
    {
        _expiryTime = expiryTime;
        // The timer fires after expiryTime and then every expiryTime, so Cleanup runs periodically.
        _timer = new Timer(Cleanup, null, expiryTime, expiryTime);
    }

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
        _cache[key] = value;
        // The queue records insertion order for expiry; CacheKeyValue stores through here, so its
        // entries are expired by Cleanup.
        _queue.Enqueue((key, DateTime.UtcNow));
    }

    public void ClearCurrentKeyValue()
    {
        _currentKey.Clear();
        _currentValue.Clear();
    }

    /// <summary>
    /// Runs on a timer thread. Example: with a 30 s expiry, an entry enqueued at time t is removed
    /// by the first run after t + 30 s.
    /// </summary>
    private void Cleanup(object? state)
    {
        var cutoff = DateTime.UtcNow - _expiryTime;
        while (_queue.TryPeek(out var next) && next.Item2 < cutoff)
        {
            _queue.TryDequeue(out next);
            _cache.Remove(next.Item1, out _);
        }
    }

        private static byte[] ComputeHash(string input)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
        }

    /// <summary>
    /// Returns true only when the key was stored before with an identical value. A new key or a
    /// changed value is stored and returns false, so callers can tell a repeated state from a new
    /// one.
    /// </summary>
    public bool CacheKeyValue(string key, string value)
    {
        var keyBytes = ComputeHash(key);
        var valueBytes = ComputeHash(value);

        if (_cache.TryGetValue(keyBytes, out var cachedValueBytes) && ByteArrayComparer.Default.Equals(cachedValueBytes, valueBytes))
        {
            return true;
        }
        else
        {
            AddToCache(keyBytes, valueBytes);
            return false;
        }
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        _timer.Dispose();
    }

    private class ByteArrayComparer : IEqualityComparer<byte[]>
    {
        public static readonly ByteArrayComparer Default = new ByteArrayComparer();

        /// <summary>
        /// Two null arrays compare as unequal here.
        /// </summary>
        public bool Equals(byte[] x, byte[] y)
        {
            if (x == null || y == null) return false;
            if (x.Length != y.Length) return false;
            for (int i = 0; i < x.Length; i++)
            {
                if (x[i] != y[i]) return false;
            }
            return true;
        }

        /// <summary>
        /// Folds each byte into a 17/31 polynomial; int overflow wraps in the default unchecked
        /// context.
        /// </summary>
        public int GetHashCode(byte[] obj)
        {
            if (obj == null) throw new ArgumentNullException(nameof(obj));
            int hash = 17;
            foreach (byte b in obj)
            {
                hash = hash * 31 + b;
            }
            return hash;
        }
    }
}
