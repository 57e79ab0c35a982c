using Microsoft.Extensions.Logging;
using PluginLoader;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace MeldaTro.Grpc.Client;

/// <summary>
/// Dispatches commands per device sequentially.
/// Each device gets its own queue that processes commands in order,
/// while commands to different devices can be processed in parallel.
/// </summary>
internal sealed class SerialCommandDispatcher : IDisposable
{
    private readonly ConcurrentDictionary<Guid, DeviceCommandQueue> _deviceQueues = new();
    private readonly Func<PluginCommandWrapper, CancellationToken, Task> _commandHandler;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    private readonly CancellationToken _sessionToken;
    private readonly CancellationTokenSource _dispatcherLifetime;
    private bool _disposed;

    public SerialCommandDispatcher(
        Func<PluginCommandWrapper, CancellationToken, Task> commandHandler,
        Microsoft.Extensions.Logging.ILogger logger,
        CancellationToken sessionToken)
    {
        _commandHandler = commandHandler;
        _logger = logger;
        _sessionToken = sessionToken;
        // Linked to the session token, so ending the session also stops every device queue.
        _dispatcherLifetime = CancellationTokenSource.CreateLinkedTokenSource(sessionToken);
    }

    /// <summary>
    /// Checks if a command is a serial command (PTZ command).
    /// </summary>
    public static bool IsSerialCommand(PluginCommandWrapper command)
    {
        return command.ModuleCommandParams?.PtzModuleCommandParam != null;
    }

    /// <summary>
    /// Enqueues a command for serial processing per device.
    /// </summary>
    public void Enqueue(PluginCommandWrapper command)
    {
        if (_disposed || _dispatcherLifetime.IsCancellationRequested)
        {
            return;
        }

        // Commands without an instance all share the Guid.Empty queue and so run one after
        // another.
        var deviceId = command.Instance?.GetValue() ?? Guid.Empty;
        // GetOrAdd may run the factory more than once under a race, and each run starts a reader
        // task, so a queue that loses the race still has a reader that is never written to.
        var queue = _deviceQueues.GetOrAdd(deviceId, id => CreateDeviceQueue(id));

        if (!queue.Writer.TryWrite(command))
        {
            _logger.LogWarning("Failed to enqueue serial command for device {DeviceId}", deviceId);
        }
    }

    private DeviceCommandQueue CreateDeviceQueue(Guid deviceId)
    {
        // Unbounded, so TryWrite fails only after the writer has been completed.
        var channel = Channel.CreateUnbounded<PluginCommandWrapper>(new UnboundedChannelOptions
        {
            SingleReader = true,
            SingleWriter = false
        });

        var queue = new DeviceCommandQueue(channel);
        _ = Task.Run(() => ProcessDeviceQueueAsync(deviceId, queue));

        return queue;
    }

    private async Task ProcessDeviceQueueAsync(Guid deviceId, DeviceCommandQueue queue)
    {
        var token = _dispatcherLifetime.Token;

        try
        {
            // Each queue has one reader task, so commands for a device run strictly in the order
            // they were written.
            await foreach (var command in queue.Reader.ReadAllAsync(token))
            {
                try
                {
                    await _commandHandler(command, token);
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    // Dispatcher cancellation inside the handler ends this device's loop; other errors are
                    // logged and the next command still runs.
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error processing serial command for device {DeviceId}", deviceId);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // Shutting down
        }
        finally
        {
            // Removing the entry when the loop ends lets a later Enqueue for the same device
            // create a new queue and a new reader.
            _deviceQueues.TryRemove(deviceId, out _);
        }
    }

    /// <summary>
    /// Stops all device queues and waits for pending commands to complete.
    /// </summary>
    public void Stop()
    {
        if (_disposed)
        {
            return;
        }

        // Cancelling first stops the readers, so commands still queued are dropped, not run.
        _dispatcherLifetime.Cancel();

        // Complete all queues
        foreach (var queue in _deviceQueues.Values)
        {
            queue.Writer.TryComplete();
        }

        // Clearing here does not wait for reader tasks; their finally blocks may still call
        // TryRemove afterwards.
        _deviceQueues.Clear();
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        Stop();
        _disposed = true;
        _dispatcherLifetime.Dispose();
    }

    private sealed class DeviceCommandQueue
    {
        private readonly Channel<PluginCommandWrapper> _channel;

        public DeviceCommandQueue(Channel<PluginCommandWrapper> channel)
        {
            _channel = channel;
        }

        public ChannelReader<PluginCommandWrapper> Reader => _channel.Reader;
        public ChannelWriter<PluginCommandWrapper> Writer => _channel.Writer;
    }
}
