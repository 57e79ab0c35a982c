/*
 * Specializes the timed queue for bounding boxes; its Enqueue and Clear hide the base methods and
 * forward to them.
 */
using Microsoft.Extensions.Logging;

namespace Alvezo.Metadata.Utilities;

public class TrackQueue : TimedFixedSizeQueue<TRect_f>
{
    private ILogger? _logger;

    public TrackQueue(int maxSize, double requiredEntryDistance_ms, ILogger? logger) :
    base(maxSize, requiredEntryDistance_ms, logger)
    {
        _logger = logger;
    }

    public void Enqueue(TRect_f item, DateTimeOffset timeStamp)
    {
        base.Enqueue(item, timeStamp);
    }

    public void Clear()
    {
        base.Clear();
    }
}
