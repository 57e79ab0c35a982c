/*
 * Traces commands entering and leaving a dispatcher buffer and exposes how many are buffered
 * through a polled counter. Callers take a reference id from GetBufferRefId and pass the same id
 * to both enter and leave events so a listener can pair them. The buffered count only moves while
 * the source is enabled.
 */
using System.Diagnostics.Tracing;
using System;
using System.Threading;

namespace MeldaTro.Diagnostics.EventSources;

[EventSource(Name = "MeldaTro.PluginCommandDispatcher")]
public class PluginCommandDispatcherEventSource : EventSource
{
    public static readonly PluginCommandDispatcherEventSource Log                              = new PluginCommandDispatcherEventSource();
    private volatile       int                                _lastBufferCommandRefId;
    private volatile       int                                _totalBufferedCommands;
    private                PollingCounter                     _totalBufferedCommandsCounter;

    public PluginCommandDispatcherEventSource()
    {
        _totalBufferedCommandsCounter = new PollingCounter("commands-buffered", this, () => _totalBufferedCommands);
    }

    public int GetBufferRefId()
    {
        // Ids are unique across threads and start at 1: the first call returns 1, the second 2.
        return Interlocked.Increment(ref _lastBufferCommandRefId);
    }

    [Event(1)]
    public void CommandEnterBuffer(int refId, Guid pluginId, string commandType)
    {
        if (!IsEnabled())
        {
            return;
        }

        Interlocked.Increment(ref _totalBufferedCommands);
        WriteEvent(1, refId, pluginId, commandType);
    }

    [Event(2)]
    public void CommandLeaveBuffer(int refId, Guid pluginId, string commandType, bool success)
    {
        if (!IsEnabled())
        {
            return;
        }

        Interlocked.Decrement(ref _totalBufferedCommands);
        WriteEvent(2, refId, pluginId, commandType, success);
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);

        // The counter is released only on explicit disposal, not on the finalizer path.
        if (disposing)
        {
            _totalBufferedCommandsCounter.Dispose();
        }
    }
}
