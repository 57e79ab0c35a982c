/*
 * Brackets internal API commands with start and end events tied by a trace id. CommandStart hands
 * out the id, and the caller passes it back to CommandEnd.
 */
using System.Diagnostics.Tracing;
using System.Threading;

namespace MeldaTro.Diagnostics.EventSources;

[EventSource(Name = "MeldaTro.SelroLixApiInternal")]
public class SelroLixApiInternalEventSource : EventSource
{
    public static readonly SelroLixApiInternalEventSource Log              = new SelroLixApiInternalEventSource();
    private                int                         _nextTraceId;

    /// <returns>A traceId of 0 represents that a trace cannot be made. Otherwise, its value is unique.</returns>
    [Event(1)]
    public int CommandStart(string commandType)
    {
        if (!IsEnabled())
        {
            return 0;
        }

        // Enabled ids start at 1, which keeps 0 free as the no-trace value returned above.
        var traceId = Interlocked.Increment(ref _nextTraceId);

        WriteEvent(1, commandType, traceId);
        return traceId;
    }

    [Event(2)]
    public void CommandEnd(string commandType, bool success, int traceId)
    {
        if (!IsEnabled())
        {
            return;
        }

        WriteEvent(2, commandType, success, traceId);
    }
}
