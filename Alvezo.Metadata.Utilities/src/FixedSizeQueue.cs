/*
 * Keeps only the most recent items up to a capacity given at construction, dropping the oldest
 * when full. A capacity of zero or less makes Enqueue store nothing; it counts each dropped item
 * and logs the count at most once every ten seconds.
 */
using Microsoft.Extensions.Logging;
using System.Diagnostics;

namespace Alvezo.Metadata.Utilities;

public class FixedSizeQueue<T>
{
    private readonly int _maxSize;
    private readonly ILogger _logger;
    private readonly Queue<T> _queue = new Queue<T>();
    private int _lostOutputMessages;
    private Stopwatch _timeSinceLastLog = Stopwatch.StartNew();

    public FixedSizeQueue(int maxSize, ILogger logger)
    {
        _maxSize = maxSize;
        _logger = logger;
        if (_maxSize <= 0)
        {
            _logger.LogError("FixedSizeQueue<{type}> - maxSize is negative or zero", typeof(T));
        }
    }

    public void Enqueue(T item)
    {
        if (!LogErrorMaxSizeNegative())
        {
            return;
        }

        // At capacity the oldest item is removed first, so with maxSize 3 holding a, b, c,
        // enqueuing d leaves b, c, d.
        if (_queue.Count >= _maxSize)
        {
            _queue.Dequeue();
        }

        _queue.Enqueue(item);
    }
    private bool LogErrorMaxSizeNegative()
    {
        //To prevent log flooding this resource unfriendly log occurs only each 10s
        if (_maxSize <= 0)
        {
            if (_timeSinceLastLog.Elapsed.TotalSeconds > 10)
            {
                _timeSinceLastLog.Restart();
                _logger.LogError("FixedSizeQueue<{Type}> - maxSize is negative or zero - lost output messages: {LostOutputMessages}", typeof(T), _lostOutputMessages);
                // The counter covers only the items dropped since the previous report.
                _lostOutputMessages = 0;
            }
            else
            {
                _lostOutputMessages++;
            }

            return false;
        }
        return true;
    }

    public IReadOnlyCollection<T> Items => _queue; // For reading only
}
