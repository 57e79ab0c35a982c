/*
 * Forwards plugin commands to the gateway and forces commands with PTZ module parameters to run
 * one at a time per plugin instance. Each instance id gets an unbounded channel on first use,
 * drained by a background loop that awaits each send before reading the next. Any other command is
 * sent at once without waiting. Stop cancels the shared lifetime token, completes every queue and
 * clears the map. After Stop or Dispose, SendCommand drops commands without logging.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PluginLoader;
using RemotePluginGateway.API;

namespace MeldaTro.Gateway.SelroLix;

public sealed class GatewaySerialCommandDispatcher : IDisposable
{
    private readonly IPluginGateway _gateway;
    private readonly ILogger _logger;
    /// <summary>
    /// Keyed by the command's Instance guid. Commands without an Instance all share the Guid.Empty
    /// queue.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, DeviceCommandQueue> _deviceQueues = new();
    /// <summary>
    /// Shared by every queue loop, so one Cancel stops them all.
    /// </summary>
    private readonly CancellationTokenSource _dispatcherLifetime = new();
    
    private sealed class DeviceCommandQueue
    {
        private readonly Channel<PluginCommandWrapper> _channel;
        
        public DeviceCommandQueue(Channel<PluginCommandWrapper> channel) => _channel = channel;
        
        public ChannelReader<PluginCommandWrapper> Reader => _channel.Reader;
        public ChannelWriter<PluginCommandWrapper> Writer => _channel.Writer;
    }
    private bool _disposed;

    public GatewaySerialCommandDispatcher(IPluginGateway gateway, ILogger<GatewaySerialCommandDispatcher> logger)
    {
        _gateway = gateway;
        _logger = logger;
    }

    /// <summary>
    /// A command counts as serial only when it carries PTZ module parameters. Image, IO and
    /// plugin-level commands are never queued.
    /// </summary>
    public static bool IsSerialCommand(PluginCommandWrapper command)
    {
        return command.ModuleCommandParams?.PtzModuleCommandParam != null;
    }

    public void SendCommand(PluginCommandWrapper command)
    {
        if (_disposed || _dispatcherLifetime.IsCancellationRequested)
        {
            return;
        }

        if (IsSerialCommand(command))
        {
            EnqueueSerial(command);
        }
        else
        {
            _gateway.SendCommandAsync(command);
        }
    }

    private void EnqueueSerial(PluginCommandWrapper command)
    {
        var deviceId = command.Instance?.GetValue() ?? Guid.Empty;
        var queue = _deviceQueues.GetOrAdd(deviceId, id => CreateDeviceQueue(id));
        // On an unbounded channel, TryWrite fails only once the writer is completed, for example
        // after Stop. The command is then lost and only a warning is logged.
        var enqueued = queue.Writer.TryWrite(command);
        
        if (!enqueued)
        {
            _logger.LogWarning("Failed to enqueue serial command for device {DeviceId}", deviceId);
        }
    }

    private DeviceCommandQueue CreateDeviceQueue(Guid deviceId)
    {
        // A single reader matches the one loop per queue. Multiple writers are needed because
        // SendCommand may be called from several threads.
        var channel = Channel.CreateUnbounded<PluginCommandWrapper>(new UnboundedChannelOptions
        {
            SingleReader = true,
            SingleWriter = false
        });

        var queue = new DeviceCommandQueue(channel);
        // The loop is started and not awaited; its errors are logged inside it.
        _ = Task.Run(() => ProcessDeviceQueueAsync(deviceId, queue));
        
        return queue;
    }

    private async Task ProcessDeviceQueueAsync(Guid deviceId, DeviceCommandQueue queue)
    {
        var token = _dispatcherLifetime.Token;

        try
        {
            await foreach (var command in queue.Reader.ReadAllAsync(token))
            {
                try
                {
                    // Awaiting each send before reading the next keeps commands for one device in
                    // order.
                    await _gateway.SendCommandAsync(command);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // A failed send is logged and the loop moves on to the next command, so one
                    // error does not stall the device's queue.
                    _logger.LogError(ex, "Error sending serial command for device {DeviceId}", deviceId);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Expected on shutdown
        }
        finally
        {
            // Removing the entry on exit lets a later command create a fresh queue and loop for
            // the same device.
            _deviceQueues.TryRemove(deviceId, out _);
        }
    }

    public void Stop()
    {
        if (_disposed)
        {
            return;
        }

       
        // Cancelling first stops loops from reading further, so commands still queued are dropped
        // rather than sent.
        _dispatcherLifetime.Cancel();
        
        foreach (var queue in _deviceQueues.Values)
        {
            // Completing the writers makes any later TryWrite fail, even on a queue that is still
            // referenced.
            queue.Writer.TryComplete();
        }

        _deviceQueues.Clear();
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // Stop runs before the flag is set, because Stop returns early once _disposed is true.
        Stop();
        _disposed = true;
        _dispatcherLifetime.Dispose();
    }
}
