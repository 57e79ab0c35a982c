/*
 * Emits gateway command-send events and keeps a live count of commands in flight. BeginSendCommand
 * raises the count and EndSendCommand lowers it, so each begin needs a matching end for the polled
 * "active-commands" value to stay accurate.
 */
using System.Diagnostics.Tracing;
using System;

namespace MeldaTro.Diagnostics.EventSources;

[EventSource(Name = "MeldaTro.GatewayIo")]
public class GatewayIo : EventSource
{
    public static readonly GatewayIo Log = new GatewayIo();
    private readonly PollingCounter _activeCommandsCounter;
    private          int            _activeCommandsCount;

    public GatewayIo()
    {
        // The lambda reads the field only when a listener polls the counter, so nothing is pushed
        // on each change.
        _activeCommandsCounter = new PollingCounter("active-commands", this, () => _activeCommandsCount)
        {
            DisplayName = "Active commands"
        };
    }

    [Event(1)]
    public void BeginSendCommand(Guid clientId, Guid pluginId, string commandType)
    {
        // The count changes even when no listener is enabled, unlike the event write that follows.
        System.Threading.Interlocked.Increment(ref _activeCommandsCount);
        WriteEvent(1, clientId, pluginId, commandType);
    }

    [Event(2)]
    public void EndSendCommand(Guid clientId, Guid pluginId, bool success)
    {
        System.Threading.Interlocked.Decrement(ref _activeCommandsCount);
        WriteEvent(2, clientId, pluginId, success);
    }

    [Event(3)]
    public void UnknownClientIdForPlugin(Guid pluginId)
    {
        WriteEvent(3, pluginId);
    }

    [Event(4)]
    public void ResolvedClientIdForPlugin(Guid clientId, Guid pluginId)
    {
        WriteEvent(4, clientId, pluginId);
    }
}
