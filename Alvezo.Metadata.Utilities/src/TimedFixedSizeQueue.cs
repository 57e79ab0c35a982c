/*
 * A bounded queue of timestamped values that also throttles how often entries are accepted;
 * TrackQueue builds on it.
 */
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Alvezo.Metadata.Utilities;

public class TimedFixedSizeQueue<T>
{
    public readonly struct DataTuple
    {
        public DataTuple(T value, DateTimeOffset timeStamp)
        {
            // Each entry starts its own stopwatch, so spacing is measured in real elapsed time
            // rather than from the supplied timestamp.
            ElapsedTimeSw = Stopwatch.StartNew();
            Value = value;
            TimeStamp = timeStamp;
        }

        public Stopwatch ElapsedTimeSw { get; }
        public T Value { get; }
        public DateTimeOffset TimeStamp { get; }
    }

    private readonly Queue<DataTuple> _queue = new Queue<DataTuple>();
    private ILogger? _logger;
    private readonly double _requiredEntryDistance_ms;
    private readonly int _maxSize;

    public TimedFixedSizeQueue(int maxSize, double requiredEntryDistance, ILogger? logger)
    {
        _maxSize = maxSize;
        _requiredEntryDistance_ms = requiredEntryDistance;
        _logger = logger;
    }

    public double EntryDistance => _requiredEntryDistance_ms;

    private bool EnqueueAllowed()
    {
        if (_queue.Count == 0)
        {
            return true;
        }

        // An item that arrives sooner than the required distance after the newest entry was queued
        // is silently dropped.
        if (_queue.Last().ElapsedTimeSw.ElapsedMilliseconds < _requiredEntryDistance_ms)
        {
            return false;
        }

        return true;
    }

    public void Enqueue(T item, DateTimeOffset timeStamp)
    {
        if (!EnqueueAllowed())
        {
            return;
        }
        
        // With maxSize zero or below, the queue still holds one item: an empty queue accepts it,
        // and a full one drops the oldest first.
        if (_queue.Count >= _maxSize && _queue.Count > 0)
        {
            _queue.Dequeue();
        }

        _queue.Enqueue(new DataTuple(item, timeStamp));
    }

    public void Clear()
    {
        _queue.Clear();
    }

    public IReadOnlyCollection<DataTuple> Items => _queue;
}
