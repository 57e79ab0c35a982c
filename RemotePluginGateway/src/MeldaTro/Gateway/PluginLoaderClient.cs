/*
 * Runs one plugin client's command traffic on the gateway side. Commands are numbered, queued in a
 * channel and written to the outgoing gRPC stream by one loop, while a second loop matches each
 * reply to the waiting sender by its message id. A sequenced command installs a barrier, and later
 * sends wait until that barrier resolves. The state moves from Connected to Registered, then to
 * WaitingForReconnect or Disconnected; OnConnect must run before OnRegister, and the Start*Loop
 * methods need the Registered state and the disconnect source that OnConnect creates. A ping loop
 * and a static cancellation source shared by every instance can both stop the traffic.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using Grpc.Core;
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Constants;
using MeldaTro.Api.Enums;
using MeldaTro.Api.Interfaces;
using MeldaTro.Diagnostics;
using PluginLoader;

namespace MeldaTro.Gateway;

internal sealed class PluginLoaderClient : IPluginLoaderClient
{
    private readonly ILogger _logger;
    private readonly IServerCommandHandler _commandHandler;
    /// <summary>
    /// Volatile because the loops, the ping task and timer callbacks read it on other threads
    /// without a lock; only the final move to Disconnected is done under _stateLock.
    /// </summary>
    private volatile ClientState _state;
    /// <summary>
    /// Guards reading and replacing _sequencedCommandsBarrier in SendCommandRequireSequenceAsync.
    /// </summary>
    private object _syncObjectThis = new();
    /// <summary>
    /// Created by OnConnect for a fresh connection and kept across a reconnect;
    /// EnterDisconnectedState cancels it, disposes it and sets it to null, and that null ends
    /// PingLoop.
    /// </summary>
    private CancellationTokenSource _clientDisconnected;
    private CancellationTokenSource _clientReconnectTimeout;
    /// <summary>
    /// Unbounded, so queuing a command never waits for room; WriteCommandLoop is the only reader.
    /// </summary>
    private readonly Channel<PluginCommandWrapper> _outgoingCommands =
        Channel.CreateUnbounded<PluginCommandWrapper>();
    /// <summary>
    /// Each entry keeps the token the sender waits with, so PurgeCancelledWaitHandles can fail
    /// entries whose caller gave up, and the source that the read loop completes.
    /// </summary>
    private readonly ConcurrentDictionary<uint, (CancellationToken, TaskCompletionSource<PluginCommandReturnValue>)> _pendingResponseHandles =
        new();
    private Task _pingLoopTask;
    /// <summary>
    /// Non-null while a sequenced command is in flight; a false result makes every send waiting on
    /// it throw instead of sending.
    /// </summary>
    private volatile TaskCompletionSource<bool> _sequencedCommandsBarrier;
    private IAsyncStreamWriter<PluginCommandWrapper> _outgoingCommandStream;
    /// <summary>
    /// Incremented with Interlocked, so the first id is 1 and each send gets a distinct id until
    /// the counter wraps past uint.MaxValue.
    /// </summary>
    private volatile uint _lastMessageId;
    private readonly SemaphoreSlim _stateLock = new(1, 1);

    public PluginLoaderClient(Guid id, RegisterParameters parameters, ILogger<PluginLoaderClient> logger, IServerCommandHandler commandHandler)
    {

        Id = id;
        Parameters = parameters;
        _logger = logger;

        // Emits the connect event as soon as the client object exists, before OnConnect runs.
        ClientIoEventSource.Log.ClientConnected(id, parameters.Name);

        _commandHandler = commandHandler;
    }

    public Guid Id { get; }

    public RegisterParameters Parameters { get; }

    public event ClientDisconnectedEventHandler Disconnected;

    public ClientState State => _state;

    /// <summary>
    /// Reads the static source, so the same token is handed to every client and it fires only
    /// through CancelCurrentAndStopFutureCommands.
    /// </summary>
    public CancellationToken GetDisconnectedCancellationToken => _cancellationTokenSource.Token;

    /// <summary>
    /// Static and replaced on each cancel-all; SendCommandAsync uses whichever instance is current
    /// at the moment it is called.
    /// </summary>
    private static CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

    /// <summary>
    /// Holds 0 or 1 and is flipped only by CompareExchange; SendCommandAsync reads it before doing
    /// anything else.
    /// </summary>
    private static uint _commandsCancelled = 0;

    /// <summary>
    /// Cancels all currently running commands and prevents future commands from being executed.
    /// </summary>
    public static void CancelCurrentAndStopFutureCommands(ILogger? logger)
    {
        try
        {
            // Set commands cancelled flag atomically
            if (Interlocked.CompareExchange(ref _commandsCancelled, 1, 0) == 0)
            {
                // Create new token source atomically to prevent race conditions
                var newTokenSource = new CancellationTokenSource();
                // Swapping first means any send that starts now links to a fresh uncancelled
                // source, while tokens already handed out from the old one still fire.
                var oldTokenSource = Interlocked.Exchange(ref _cancellationTokenSource, newTokenSource);

                // Cancel the old token source and immediately dispose it
                using (oldTokenSource)
                {
                    try
                    {
                        oldTokenSource.Cancel();
                    }
                    catch (Exception ex)
                    {
                        logger?.LogError(ex, "Exception while cancelling the old token source: {Message}", ex.Message);
                    }
                }

                // Log the cancellation
                logger?.LogInformation("Commands have been cancelled and further commands will be stopped.");
            }
        }
        catch (Exception ex)
        {
            logger?.LogError(ex, "Exception in CancelCurrentAndStopFutureCommands: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Resumes command execution if commands were previously paused.
    /// </summary>
    public static void ContinueCommands(ILogger? logger)
    {
        try
        {
            // Reset commands cancelled flag atomically
            if (Interlocked.CompareExchange(ref _commandsCancelled, 0, 1) == 1)
            {
                logger?.LogInformation("Command execution has been resumed.");
            }
        }
        catch (Exception ex)
        {
            logger?.LogError(ex, "Exception in ContinueCommands: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Sends a command to the plugin and waits for a response.
    /// </summary>
    /// <param name="command">The command to send.</param>
    /// <param name="source">Cancellation source.</param>
    /// <returns>The command response.</returns>
    /// <exception cref="OperationCanceledException">Thrown when the operation is cancelled.</exception>
    public async Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command, CancellationToken source)
    {
        // Early cancellation check
        if (_commandsCancelled == 1)
        {
            throw new OperationCanceledException();
        }

        // Create linked cancellation token source
        CancellationTokenSource? linkedTokenSource = null;
        CancellationTokenSource tokenSourceToUse;

        try
        {
            // Without a caller token the shared static source is used directly; it must not be
            // disposed here, which is why only linkedTokenSource is disposed in the finally.
            if (source != CancellationToken.None)
            {
                linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(source, _cancellationTokenSource.Token);
                tokenSourceToUse = linkedTokenSource;
            }
            else
            {
                tokenSourceToUse = _cancellationTokenSource;
            }

            // Check if cancellation is already requested
            if (tokenSourceToUse.Token.IsCancellationRequested)
            {
                throw new OperationCanceledException();
            }

            // Wait for any sequenced commands barrier
            while (_sequencedCommandsBarrier is { } barrier)
            {
                if (_clientDisconnected is { IsCancellationRequested: true })
                {
                    break;
                }

                // The sequenced command clears the field before completing the barrier, so after a
                // true result the next read usually finds null or a newer barrier.
                bool success = await barrier.Task;
                if (!success)
                    throw new TaskCanceledException("A required sequenced command failed");
            }

            // Generate message ID and queue command
            uint messageId = Interlocked.Increment(ref _lastMessageId);
            command.MessageId = messageId;

            var cancellationToken = tokenSourceToUse.Token;
            // Writing to the unbounded channel completes at once unless the token is already
            // cancelled.
            await _outgoingCommands.Writer.WriteAsync(command, cancellationToken).ConfigureAwait(false);

            // Create response handling
            var tcs = new TaskCompletionSource<PluginCommandReturnValue>(TaskCreationOptions.RunContinuationsAsynchronously);

            // The token is stored next to the source so that a later purge can fail this wait once
            // the token fires.
            _pendingResponseHandles.TryAdd(messageId, (cancellationToken, tcs));

            try
            {
                // Wait for response with timeout
                TimeSpan timeSpan = TimeSpan.FromSeconds(10);

                // Hack: reload always times out since there is no response
                if (command.GenericParameterCase == PluginCommandWrapper.GenericParameterOneofCase.UserParams)
                {
                    timeSpan = TimeSpan.FromMinutes(1);
                }

                // WaitAsync throws TimeoutException when the span runs out or
                // OperationCanceledException when the token fires; in both cases the pending entry
                // stays until the catch below removes it.
                return await tcs.Task.WaitAsync(timeSpan, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while waiting for command response for message {MessageId}", messageId);
                // Removing the entry means a reply arriving late is logged as unknown rather than
                // completing a task that nobody awaits.
                _pendingResponseHandles.TryRemove(messageId, out _);
                throw;
            }
        }
        finally
        {
            // Ensure proper disposal of linked token source
            linkedTokenSource?.Dispose();
        }
    }

    //Technically this method could also only handle wether the command was validated as successful/failure and expose the whole handling itself
    public async Task<PluginCommandReturnValue> SendCommandRequireSequenceAsync(PluginCommandWrapper command, Func<PluginCommandReturnValue, bool> validateResponse, CancellationToken cancellation)
    {
        // An earlier sequenced command is waited out first. The send then starts and the barrier
        // is installed under one lock, so the send's synchronous barrier check finds none and this
        // command is never held by its own barrier.
        var barrier = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        Task<PluginCommandReturnValue> waitHandle;
        // While another sequenced command holds the barrier, this one waits outside the lock and
        // then tries again; a false result from the earlier command stops this one before it is
        // sent.
        while (true)
        {
            TaskCompletionSource<bool>? pending;
            lock (_syncObjectThis)
            {
                pending = _sequencedCommandsBarrier;
                if (pending == null)
                {
                    // SendCommandAsync is async, so even an early throw inside it ends up in
                    // waitHandle and is raised at the await below, inside the try, so the barrier
                    // is still released.
                    waitHandle = SendCommandAsync(command, cancellation);
                    _sequencedCommandsBarrier = barrier;
                    break;
                }
            }

            if (!await pending.Task)
                throw new TaskCanceledException("A required sequenced command failed");
        }

        // A send that times out, is cancelled or fails validation counts as failed, and the
        // barrier is released either way.
        var success = false;
        try
        {
            var response = await waitHandle;

            // The caller's validator decides success; a rejected response disconnects the whole
            // client while still being returned to the caller.
            success = validateResponse(response);

            if (!success)
            {
                Disconnect();
            }

            return response;
        }
        finally
        {
            lock (_syncObjectThis)
            {
                // The barrier is cleared only while it is still this command's, so a newer one
                // is never lost.
                if (_sequencedCommandsBarrier == barrier)
                {
                    _sequencedCommandsBarrier = null;
                }
            }

            // The result is set only after the field is cleared, so waiters that wake up read a
            // null or newer barrier. Example: if A fails while B waits, B throws
            // TaskCanceledException without sending.
            barrier.SetResult(success);
        }
    }

    private async Task WriteCommandLoop(CancellationToken cancellationToken)
    {
        if (_outgoingCommands == null)
        {
            throw new InvalidOperationException("_outgoingCommandStream is null. Set an outgoing stream first!");
        }

        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // WaitToReadAsync returns false only once the channel writer has been completed,
                // and that ends the loop.
                if (!await _outgoingCommands.Reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    break;
                }

                // After a disconnect the loop stops and any commands still in the channel stay
                // unsent.
                if (State == ClientState.Disconnected)
                {
                    break;
                }

                // There is only one reader, so a failed TryRead just goes back to waiting.
                if (cancellationToken.IsCancellationRequested || !_outgoingCommands.Reader.TryRead(out var nextCommand))
                {
                    continue;
                }

                if (_outgoingCommandStream == null)
                {
                    break;
                }

                // The guard skips building the trace message and the enum string when tracing is
                // off.
                if (_logger.IsEnabled(LogLevel.Trace))
                {
                    _logger.LogTrace("Sending Command Type={type} @ {id}", nextCommand.GenericParameterCase.ToString(), nextCommand.MessageId);
                }

                // The whole command is serialized to JSON only while an event listener is
                // attached.
                if (ClientIoEventSource.Log.IsEnabled())
                {
                    ClientIoEventSource.Log.SendCommand(Id, nextCommand.Instance?.GetValue() ?? Guid.Empty, nextCommand.MessageId, nextCommand.GenericParameterCase.ToString(), JsonSerializer.Serialize(nextCommand));
                }

                await _outgoingCommandStream.WriteAsync(nextCommand, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Cancellation exceptions also land here; the loop condition then sees the
                // cancelled token and exits.
                _logger.LogError(ex, "Error while sending command - continue with WriteCommandLoop");
            }
        }

        _logger.LogDebug("Leaving WriteCommandLoop");
    }

    private async Task ReadCommandReturnValueLoop(IAsyncStreamReader<PluginCommandReturnValue> inReturnValueStream, CancellationToken cancellationToken)
    {
        // The loop ends when the plugin closes the reply stream; a cancellation thrown by MoveNext
        // goes up to StartCommandLoop.
        while (await inReturnValueStream.MoveNext(cancellationToken).ConfigureAwait(false))
        {
            var incomingReturnValue = inReturnValueStream.Current;

            try
            {
                _logger.LogTrace("Command Result @ {id}", incomingReturnValue.MessageId);

                // TryRemove makes sure each id is completed at most once, even if the sender's
                // catch or a purge removes it at the same time.
                if (_pendingResponseHandles.TryRemove(incomingReturnValue.MessageId, out var waitHandle))
                {
                    ClientIoEventSource.Log.ReceiveCommandResult(Id, incomingReturnValue.MessageId, incomingReturnValue.Status == PluginCommandReturnValue.Types.PluginCommandStatus.Succeeded);
                    // Because the source was created with RunContinuationsAsynchronously, the
                    // sender resumes on another thread instead of holding up this read loop.
                    waitHandle.Item2.SetResult(incomingReturnValue);
                }
                else
                {
                    ClientIoEventSource.Log.ReceiveUnknownCommandResult(Id, incomingReturnValue.MessageId);
                    _logger.LogWarning("Received response for unknown message id: {MessageId}", incomingReturnValue.MessageId);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while handling incomming command result for message {MessageId}", incomingReturnValue.MessageId);
            }

            // Purging runs after every reply, so cancelled waits are cleared only while replies
            // keep arriving.
            PurgeCancelledWaitHandles();
        }
    }

    private void PurgeCancelledWaitHandles()
    {
        // The snapshot fixes the set of cancelled entries, so the removals and the logged count
        // refer to the same items.
        var cancelled = _pendingResponseHandles.Where(e => e.Value.Item1.IsCancellationRequested).ToArray();
        foreach (var item in cancelled)
        {
            // Only the caller whose TryRemove succeeds fails the task, and a task that already
            // finished is left alone.
            if (_pendingResponseHandles.TryRemove(item.Key, out var waitHandle) && !waitHandle.Item2.Task.IsCompleted)
            {
                ClientIoEventSource.Log.CommandResponseWaitCancelled(Id, item.Key);
                waitHandle.Item2.SetException(new TimeoutException("Waiting for response cancelled"));
            }
        }

        if (cancelled.Length > 0)
        {
            if (_logger.IsEnabled(LogLevel.Debug))
            {
                foreach (var item in cancelled)
                {
                    _logger.LogDebug("Cancelled command response wait MessageId={MessageId}", item.Key);
                }
            }
            _logger.LogWarning("Client ({ClientId}): {n} commands response wait cancelled", Id, cancelled.Length);
        }
    }

    public async Task StartCommandLoop(IAsyncStreamWriter<PluginCommandWrapper> outCommandStream, IAsyncStreamReader<PluginCommandReturnValue> returnValueStream, CancellationToken cancellationToken)
    {
        AssertRegistered();

        _logger.LogDebug("Client ({ClientId}): Starting command loop", Id);

        // The stream must be stored before the write loop starts, because that loop reads it for
        // every command and stops if it is null.
        _outgoingCommandStream = outCommandStream;

        // The linked token lets either the caller or a client disconnect stop both loops.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _clientDisconnected.Token);

        var combinedToken = cts.Token;

        try
        {
            // WaitAsync with the caller token can return before both loops have finished. A
            // TaskCanceledException only logs a warning, and any other exception moves the client
            // to Disconnected.
            await Task.WhenAll(WriteCommandLoop(combinedToken), ReadCommandReturnValueLoop(returnValueStream, combinedToken)).WaitAsync(cancellationToken);
        }
        catch (TaskCanceledException)
        {
            _logger.LogWarning("Client ({ClientId}): Command loop cancelled", Id);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Client ({ClientId}): Error in command loop", Id);
            EnterDisconnectedState();
        }
    }

    /// <summary>
    /// MemberNotNull lets the callers use _clientDisconnected.Token without a null check once this
    /// method returns.
    /// </summary>
    [MemberNotNull(nameof(_clientDisconnected))]
    private void AssertRegistered()
    {
        if (_state != ClientState.Registered)
        {
            throw new InvalidOperationException("Not registered");
        }

        if (_clientDisconnected == null)
        {
            throw new Exception("_clientDisconnected is null");
        }
    }

    //Every 5 seconds a test request will be triggered. If this request fails, the client gets disconnected.
    private async Task PingLoop()
    {
        // The loop runs until EnterDisconnectedState sets the disconnect source to null, or until
        // a failed ping breaks out of it.
        while (_clientDisconnected != null)
        {
            // The token is captured so the delay below keeps a valid token even if the field
            // changes during the iteration.
            var token = _clientDisconnected.Token;
            try
            {
                var rv = await SendCommandAsync(new PluginCommandWrapper()
                {
                    Instance = Guid.Empty,
                    ClientId = Id,
                    ClientAvailableParams = new ClientAvailableParams(),
                }, _clientDisconnected.Token)
                    .WaitAsync(TimeConstants.ServerConnectionCheckInterval); //if a previous request is stuck, this one will timeout too.

                //If GW is unable to send commands to PL, we enter waiting for reconnect state.
                if (rv is null || rv.Status != PluginCommandReturnValue.Types.PluginCommandStatus.Succeeded)
                {
                    // After a failed ping the loop does not restart on its own; the next
                    // OnRegister starts a new one.
                    EnterWaitingForReconnectState();
                    break;
                }
            }
            catch (Exception)
            {
                EnterWaitingForReconnectState();
                break;
            }

            // When the disconnect token fires, Task.Delay throws, and that ends the ping task.
            await Task.Delay(TimeConstants.ServerConnectionCheckInterval, token);
        }
    }

    public void Disconnect()
    {
        EnterDisconnectedState();
    }

    private void EnterWaitingForReconnectState()
    {
        _state = ClientState.WaitingForReconnect;
        // Example: if OnConnect sets the state back to Connected within 20 seconds, the callback
        // finds a different state and does not disconnect.
        _clientReconnectTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        _clientReconnectTimeout.Token.Register(() =>
        {
            if (_state == ClientState.WaitingForReconnect)
            {
                EnterDisconnectedState();
            }
        });
        _logger.LogInformation("Client ({ClientId}): lost connection. Waiting for reconnect...", Id);
    }

    private void EnterDisconnectedState()
    {
        try
        {
            // Cancelling first stops every loop whose token is linked to this source before the
            // state changes.
            _clientDisconnected?.Cancel();
            _clientDisconnected?.Dispose();
            _clientDisconnected = null;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Exception while cancelling client disconnected token");
        }

        //Sometimes EnterDisconnectedState is called from the same thread as the disconnected event is handled, so to keep it from deadlocking, we start processing the disconnect in a new thread
        if (_state != ClientState.Disconnected)
        {
            // The outer check is only a quick filter; the check under _stateLock makes sure a
            // single task sets Disconnected and raises the event.
            Task.Run(async () =>
            {
                await _stateLock.WaitAsync();

                try
                {
                    if (_state == ClientState.Disconnected)
                    {
                        return;
                    }

                    _state = ClientState.Disconnected;

                    // Cancel any waiting requests when shutting down
                    _clientDisconnected?.Cancel();
                }
                finally
                {
                    _stateLock.Release();
                }
                // The event is logged and raised after the lock is released, so a handler that
                // calls back into this client does not wait on _stateLock.
                ClientIoEventSource.Log.ClientDisonnected(Id);

                Disconnected?.Invoke(this);
            }
            );
        }
    }

    public async Task StartImageLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellationToken)
    {
        AssertRegistered();

        _logger.LogDebug("Client ({ClientId}): Starting image loop", Id);

        // As with the command loop, either the caller or a client disconnect ends the image loop.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _clientDisconnected.Token);
        var combinedToken = cts.Token;

        try
        {
            await ImageLoop(requestStream, combinedToken);
        }
        catch (TaskCanceledException)
        {
            //No need to do anything in this case, we just want to stop the loop.
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Client ({ClientId}): Error in image loop", Id);
            EnterDisconnectedState();
        }
    }

    private async Task ImageLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellation)
    {
        while (await requestStream.MoveNext(cancellation).ConfigureAwait(false))
        {
            var command = requestStream.Current;
            ClientIoEventSource.Log.ReceiveImage(Id, command.Instance?.GetValue() ?? Guid.Empty);

            // Each command is awaited before the next one is read, so server commands from this
            // stream run one at a time and in order.
            await _commandHandler.ExecuteServerCommandAsync(command, cancellation).ConfigureAwait(false);
        }
    }

    public async Task StartMetadataLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellationToken)
    {
        AssertRegistered();

        _logger.LogDebug("Client ({ClientId}): Starting metadata loop", Id);

        using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _clientDisconnected.Token);
        var combinedToken = cts.Token;

        try
        {
            await MetadataLoop(requestStream, combinedToken);
        }
        catch (TaskCanceledException)
        {
            //No need to do anything in this case, we just want to stop the loop.
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Client ({ClientId}): Error in metadata loop", Id);
            EnterDisconnectedState();
        }
    }

    private async Task MetadataLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellation)
    {
        // Works like ImageLoop, except that no per-item event is logged.
        while (await requestStream.MoveNext(cancellation).ConfigureAwait(false))
        {
            var command = requestStream.Current;

            await _commandHandler.ExecuteServerCommandAsync(command, cancellation).ConfigureAwait(false);
        }
    }

    #region Internal Methods

    public bool OnConnect()
    {

        // On a reconnect the existing disconnect source is kept, so loops and tokens linked to it
        // stay valid; only a fresh connection gets a new one.
        if (_state != ClientState.WaitingForReconnect)
        {
            _clientDisconnected = new CancellationTokenSource();
        }

        var wasReconnecting = _state == ClientState.WaitingForReconnect;
        _state = ClientState.Connected;
        // Returns true when this call ended a WaitingForReconnect state, which lets the caller
        // tell a resumed client from a new one.
        return wasReconnecting;
    }

    public void OnRegister()
    {
        _state = ClientState.Registered;
        // The ping task is stored but not awaited; it ends through its own failure handling or
        // through the disconnect token.
        _pingLoopTask = PingLoop();
    }

    #endregion
}
