using System.Threading.Channels;

namespace Alvezo.Metadata.Utilities;

using System.Diagnostics;
using Microsoft.Extensions.Logging;

/// <summary>
/// Monitors channel throughput and implements backpressure handling.
/// </summary>
public class ChannelObserver<T>
{
    private readonly ILogger Logger;
    private readonly string Name;
    private readonly ChannelReader<T> Reader;
    /// <summary>
    /// These are not readonly, but nothing shown changes them after construction.
    /// </summary>
    private int LowerThreshold;
    private int UpperThreshold;
    private readonly TimeSpan LogInterval;

    private int _capacity;

    /// <summary>
    /// Constructor with explicit thresholds.
    /// </summary>
    /// <param name="logger">Logger instance.</param>
    /// <param name="name">Channel name for logging.</param>
    /// <param name="reader">Channel reader to monitor.</param>
    /// <param name="lowerThreshold">Lower threshold for re-opening channel.</param>
    /// <param name="upperThreshold">Upper threshold for closing channel.</param>
    /// <param name="logInterval">Minimum interval between log messages.</param>
    public ChannelObserver(
        ILogger logger,
        string name,
        ChannelReader<T> reader,
        int lowerThreshold,
        int upperThreshold,
        TimeSpan logInterval)
    {
        Logger = logger;
        Name = name;
        Reader = reader;
        LowerThreshold = lowerThreshold;
        UpperThreshold = upperThreshold;
        LogInterval = logInterval;
    }

    /// <summary>
    /// Constructor with automatic threshold calculation.
    /// </summary>
    public ChannelObserver(
        ILogger logger,
        string name,
        ChannelReader<T> reader,
        int capacity)
        : this(
            logger: logger,
            name: name,
            reader: reader,
            lowerThreshold: (int)(capacity * 0.2),
            upperThreshold: (int)(capacity * 0.8),
            logInterval: TimeSpan.FromMinutes(1.0))
    {
        _capacity = capacity;
    }

    private Stopwatch _logTimer = new();

    private int _dropped;

    /// <summary>
    /// Determines if item can be added to channel based on the reader's current count.
    /// </summary>
    public bool CanAddItem()
    {
        return CanAddItem(Reader.Count);
    }

    /// <summary>
    /// Determines if item can be added to channel based on current count.
    /// </summary>
    /// <param name="currentCount">Current number of items in channel (outputChannel.Reader.Count or Detections.Count)</param>
    /// <returns>True if item can be added, false while the channel is in dropping state</returns>
    public bool CanAddItem(int currentCount)
    {
        // State transition check
        if (currentCount >= UpperThreshold && _dropped == 0)
        {
            // Just entered full state
            if (Logger.IsEnabled(LogLevel.Warning))
            {
                Logger.LogWarning("{name} nearly full. Start dropping tracks", Name);
            }

            // Only the entering call increments _dropped. Calls between the two thresholds while
            // dropping return false without incrementing it, so the logged totals do not count
            // them.
            _dropped++;

            // Reset timer
            _logTimer.Restart();

            return false;
        }
        else if (currentCount <= LowerThreshold && _dropped > 0)
        {
            // Channel back to normal
            if (Logger.IsEnabled(LogLevel.Information))
            {
                Logger.LogInformation("{name} back to normal levels. Total dropped: {dropped}", Name, _dropped);
            }

            _logTimer.Stop();
            _dropped = 0;

            return true;
        }
        else if (_dropped > 0 && _logTimer.ElapsedMilliseconds > 60000) // 1 minute
        {
            // Periodic overflow status
            if (Logger.IsEnabled(LogLevel.Warning))
            {
                Logger.LogWarning("{name} overflow. Total dropped in last minute: {dropped}", Name, _dropped);
            }

            _logTimer.Restart();
            // This is reset to 1, not 0, so the observer stays in dropping state while the log
            // window restarts.
            _dropped = 1;
        }

        return _dropped == 0;
    }
}
