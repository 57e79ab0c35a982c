/*
 * Keeps a client registered with a remote gRPC command server, answers the commands the server
 * sends, and streams images and metadata back to it. MaintainConnectionAsync runs the outer loop:
 * it waits until the server's TCP port answers, starts a fresh Session through ConnectAsync, then
 * waits on a completion handle that OnSessionEnded completes when that Session ends, and retries
 * after a delay. Each Session registers, then opens three streams whose loops run in the
 * background until the Session's own cancellation token fires. StopAsync sets Stopped, ends the
 * current session and shuts the channel down.
 */
using System.Net.Sockets;
using System.Threading.Channels;
using Grpc.Core;
using Grpc.Core.Interceptors;
using Microsoft.Extensions.Logging;
using PluginLoader;
using MeldaTro.Api.Constants;
using MeldaTro.Diagnostics.EventSources;
using Uuid = Models.Uuid;

namespace MeldaTro.Grpc.Client;

/// <summary>
/// RemotePluginLoader Client for sending commands and receiving commands via grpc.
/// </summary>
public class GRPCClient
{
	/// <summary>
	/// Falls back to Guid.Empty when the registration parameters carry no client id.
	/// </summary>
	public Guid Id => _clientInfo.ClientId?.GetValue() ?? Guid.Empty;
	public string Name => _clientInfo.Name ?? string.Empty;
	public ClientState State => _state;
	public enum ClientState
	{
		Disconnected,
		Connecting,
		Connected,
		Stopped
	}

	/// <summary>
	/// Read by the reconnect loop without taking _stateLock, so it is volatile to make writes from
	/// ConnectAsync and StopAsync visible there.
	/// </summary>
	private volatile ClientState _state;
	private readonly SemaphoreSlim _stateLock = new SemaphoreSlim(1, 1);
	private readonly ILogger _logger;
	private readonly RegisterParameters _clientInfo;
	private readonly Func<PluginCommandWrapper, CancellationToken, Task<PluginCommandReturnValue>> _commandHandler;
	private readonly ChannelBase _channel;
	/// <summary>
	/// Replaced before every connect attempt; the reconnect loop awaits it, and OnSessionEnded
	/// completes it when the current Session ends.
	/// </summary>
	private volatile TaskCompletionSource? _disconnectHandle;
	private volatile Session? _session;
	private readonly RemotePluginLoaderClientContext _context;


	/// <summary>
	/// The generated gRPC client is built once over an intercepted call invoker, and every Session
	/// created later shares it through _context.
	/// </summary>
	public GRPCClient(RegisterParameters clientInfo, ChannelBase channel,
		Func<PluginCommandWrapper, CancellationToken, Task<PluginCommandReturnValue>> commandHandler, ILogger logger)
	{
		_logger = logger;
		_clientInfo = clientInfo;
		_commandHandler = commandHandler;
		_channel = channel;
		_context = new RemotePluginLoaderClientContext(commandHandler, logger, clientInfo, new CommandServiceDefinitions.CommandServiceDefinitionsClient(GetCallInvoker(channel, clientInfo, logger)), this);
	}

	//https://stackoverflow.com/questions/50775865/canceling-socket-connectasynciphostentry-address-int-port
	public static async Task<bool> IsPortOpenAsync(Uri uri, TimeSpan timeout, CancellationToken cancellationToken)
	{
		// Probes reachability with a plain IPv4 connect. The linked source fires after the timeout
		// or on caller cancellation, and its callback closes the socket, which makes the pending
		// connect fail. Every failure, including refusal, timeout or cancellation, is caught and
		// reported as false.
		using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp){ Blocking = true };
		using var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
		try
		{
			cts.CancelAfter(timeout);
			var connectTask = socket.ConnectAsync(uri.Host, uri.Port);
			using (cts.Token.Register(() => socket.Close()))
				await connectTask;
			return socket.Connected;
		}
		catch (Exception)
		{
			//when server isn't running (connection refused)
			return false;
		}
	}

	/// <summary>
	/// Blocks until a probe succeeds, each probe allowed up to 30 seconds with a 5-second pause
	/// between failures. Cancellation during the pause throws OperationCanceledException from
	/// Task.Delay to the caller, while a Stopped state simply ends the loop.
	/// </summary>
	private async Task CheckForOpenTcpPort(Uri serverUrl, CancellationToken token)
	{
		while (!token.IsCancellationRequested && _state != ClientState.Stopped)
		{
			_logger.LogInformation("Checking connection to {url}", serverUrl);
			var isPortOpen = await IsPortOpenAsync(serverUrl, TimeSpan.FromSeconds(30), token);
			if (!isPortOpen)
			{
				_logger.LogError(
					"Connection to {url} failed – port is not reachable or G-Core server doesn't run.\r\nRetrying...",
					serverUrl);
				await Task.Delay(TimeSpan.FromSeconds(5), token);
				continue;
			}

			_logger.LogInformation("Connection to {url} successful – proceeding with gRPC connection", serverUrl);
			break;
		}
	}

	/// <summary>
	/// Must start from Disconnected; the state check happens only on entry, so later iterations run
	/// while the state is Connected or Connecting, and the loop ends only on cancellation or
	/// Stopped.
	/// </summary>
	public async Task MaintainConnectionAsync(CancellationToken cancellationToken,
		TimeSpan reconnectInterval, Uri serverUri)
	{
		if (_state != ClientState.Disconnected)
			throw new InvalidOperationException($"Client state is {_state}");
		while (!cancellationToken.IsCancellationRequested && _state != ClientState.Stopped)
		{
			await CheckForOpenTcpPort(serverUri, cancellationToken).ConfigureAwait(false);
			if (_state == ClientState.Stopped)
				break;

			_state = ClientState.Connecting;
			// RunContinuationsAsynchronously keeps the code after the await below from running
			// inline inside OnSessionEnded, which runs while the Session holds its lifetime lock.
			_disconnectHandle = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
			var disconnectWaitTask = _disconnectHandle.Task;
			//try to connect and wait until a session is started
			if (await ConnectAsync(cancellationToken))
			{
				_logger.LogInformation("Connected");
				//wait until the current session ends or the token is cancelled
				await disconnectWaitTask.ConfigureAwait(false);
				_logger.LogWarning("Disconnected. Attempting reconnect in {T0}", reconnectInterval);
			}
			else
			{
				//not connected
				_disconnectHandle.TrySetResult();
			}

			// Also runs after a failed attempt, so the port probe and connect are retried at most
			// once per reconnectInterval.
			await Task.Delay(reconnectInterval, cancellationToken);
		}
	}

	/// <summary>
	/// Serialized with StopAsync through _stateLock. Each attempt creates a new Session and makes
	/// it current before it registers, so OnSessionEnded can tell it from older ones. Any failure,
	/// including a refused registration (NotSupportedException) or cancellation, is logged at debug
	/// level and turned into false.
	/// </summary>
	public async Task<bool> ConnectAsync(CancellationToken cancellationToken = default)
	{
		try
		{
			await _stateLock.WaitAsync(cancellationToken);
			try
			{
				_session = new Session(_context);
				await _session.ConnectAsync(cancellationToken);
				_state = ClientState.Connected;
				return true;
			}
			finally
			{
				_stateLock.Release();
			}
		}
		catch (Exception e)
		{
			// no message because connectivity is checked beforehand
			_logger.LogDebug(e, "Error while connecting");
		}

		return false;
	}

	/// <summary>
	/// Called from Session.EndSessionAsync. A Session that is no longer current is ignored so it
	/// cannot release the wait of a newer one; the current one completes the disconnect handle, is
	/// disposed, and is cleared, after which sends report "Not connected".
	/// </summary>
	private void OnSessionEnded(Session session)
	{
		if (!ReferenceEquals(_session, session))
			//session mismatch - old session ended now
			return;

		_disconnectHandle?.TrySetResult();
		_session!.Dispose();
		_session = null;
	}

	private static CallInvoker GetCallInvoker(ChannelBase channel, RegisterParameters reg, ILogger logger)
	{
		// Every call made through the generated client passes through the interceptors returned
		// below.
		return channel.Intercept(GetInterceptors(reg, logger).ToArray());
	}

	private static IEnumerable<Interceptor> GetInterceptors(RegisterParameters reg, ILogger logger)
	{
		// Calls GetValue on ClientId directly, so registration parameters without a client id fail
		// here, when the client is constructed.
		yield return new PluginLoaderAuthenticationInterceptor(reg.ClientId.GetValue());
	}

	/// <summary>
	/// Fails immediately with InvalidOperationException while no Session is current, instead of
	/// waiting for a reconnect.
	/// </summary>
	public Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command, TimeSpan timeout)
		=> _session == null
			? Task.FromException<PluginCommandReturnValue>(new InvalidOperationException("Not connected"))
			: _session.SendCommandAsync(command, timeout);

	public Task PushImageAsync(PluginCommandWrapper command)
		=> _session == null
			? Task.FromException(new InvalidOperationException("Not connected"))
			: _session.PushImageAsync(command);

	/// <summary>
	/// Idempotent: a second call finds Stopped and returns. Stopped is set before the session ends,
	/// so when the disconnect handle completes, the reconnect loop sees Stopped and exits instead
	/// of reconnecting.
	/// </summary>
	public async Task StopAsync()
	{
		await _stateLock.WaitAsync();
		try
		{
			if (_state == ClientState.Stopped)
				return;
			_state = ClientState.Stopped;
			if (_session != null)
				await _session.EndSessionAsync();
			await _channel.ShutdownAsync();
		}
		finally
		{
			_stateLock.Release();
		}
	}

	/// <summary>
	/// Bundles the dependencies every Session needs; Owner lets a Session report its end back to
	/// the client.
	/// </summary>
	private class RemotePluginLoaderClientContext(
		Func<PluginCommandWrapper, CancellationToken, Task<PluginCommandReturnValue>>? commandHandler, 
		ILogger logger, 
		RegisterParameters clientInfo, 
		CommandServiceDefinitions.CommandServiceDefinitionsClient grpcClient, 
		GRPCClient owner)
	{
		public Func<PluginCommandWrapper, CancellationToken, Task<PluginCommandReturnValue>>? CommandHandler { get; } = commandHandler;
		public ILogger Logger { get; } = logger;
		public RegisterParameters ClientInfo { get; } = clientInfo;
		public CommandServiceDefinitions.CommandServiceDefinitionsClient GrpcClient { get; } = grpcClient;
		public GRPCClient Owner { get; } = owner;
	}

	/// <summary>
	/// One registration and its three streams. All loops watch _sessionLifetime, and
	/// EndSessionAsync cancels it exactly once, so any loop may trigger the shutdown.
	/// </summary>
	private class Session : IDisposable
	{
		private readonly RemotePluginLoaderClientContext _context;

		// Channels for serialization of writes to stream
		// https://learn.microsoft.com/en-gb/dotnet/api/system.threading.channels.boundedchannelfullmode
		private readonly Channel<PluginCommandReturnValue> _pendingResponses;
		/// <summary>
		/// Bounded at 1000 with DropOldest, so writes never wait: when it is full, the oldest
		/// queued image is discarded to make room.
		/// </summary>
		private readonly Channel<PluginCommandWrapper> _imageChannel;
		/// <summary>
		/// Bounded at 4000 with DropOldest; each discarded item is counted by DroppedMsgsCallback.
		/// </summary>
		private readonly Channel<PluginCommandWrapper> _metadataChannel;

		/// <summary>
		/// Created without a due time, so it stays idle until the first command arrives and re-arms
		/// it.
		/// </summary>
		private readonly Timer _resetTimer;

		private readonly CancellationTokenSource _sessionLifetime = new CancellationTokenSource();
		/// <summary>
		/// Lets only one caller at a time cancel the session and notify the owner.
		/// </summary>
		private readonly SemaphoreSlim _lifetimeLock = new SemaphoreSlim(1, 1);
		private readonly SerialCommandDispatcher _serialCommandDispatcher;
		
		/// <summary>
		/// Updated only through Interlocked because the drop callback and the check timer run on
		/// different threads.
		/// </summary>
		private int _droppedMessages;
		/// <summary>
		/// Fires at once and then every 60 seconds to report drops counted since the previous tick.
		/// </summary>
		private readonly Timer _droppedCheck;

		public Session(RemotePluginLoaderClientContext context)
		{
			_context = context;
			// Responses come from many concurrent handlers, and a gRPC stream accepts only one
			// pending write. The unbounded channel queues them for the single writer loop, so
			// handlers never block.
			_pendingResponses = Channel.CreateUnbounded<PluginCommandReturnValue>();
			_imageChannel = Channel.CreateBounded<PluginCommandWrapper>(new BoundedChannelOptions(1000) { FullMode = BoundedChannelFullMode.DropOldest });
			_metadataChannel = Channel.CreateBounded<PluginCommandWrapper>(new BoundedChannelOptions(4000) { FullMode = BoundedChannelFullMode.DropOldest }, DroppedMsgsCallback);
			
			_resetTimer = new Timer(ResetTimerElapsed);
			_droppedCheck = new Timer(CheckDroppedMsgs, null, TimeSpan.Zero, TimeSpan.FromSeconds(60));

			_serialCommandDispatcher = new SerialCommandDispatcher(HandleCommand, context.Logger, _sessionLifetime.Token);
		}

		/// <summary>
		/// Runs when no command has arrived within ClientResetTimeout since the last one; the
		/// session is ended without awaiting it.
		/// </summary>
		private void ResetTimerElapsed(object? _)
		{
			_context.Logger.LogWarning("Did not receive any commands in the past {T0}. Ending session.",
				TimeConstants.ClientResetTimeout);
			_ = EndSessionAsync();
		}

		private void CheckDroppedMsgs(object? _)
		{
			// Reading and resetting in one atomic step means no drop is counted twice or lost; for
			// example, 250 drops in one minute give a single event and warning with 250, and the
			// count restarts at 0.
			var currDroppedMsgs = Interlocked.Exchange(ref _droppedMessages, 0);
			if (currDroppedMsgs > 0)
			{
				ClientMetadataEventSource.Log.QueueOverload(currDroppedMsgs);
				_context.Logger.LogWarning("Metadata channel overloaded - lost {droppedMsgs} messages.", currDroppedMsgs);
			}
		}

		private void DroppedMsgsCallback(PluginCommandWrapper dropped)
		{
			Interlocked.Increment(ref _droppedMessages);
			ClientMetadataEventSource.Log.MessageDropped();
		}

		/// <summary>
		/// Opens a client-streaming call and starts ImageLoop without awaiting it, so the loop runs
		/// for the session's lifetime while this method returns at once.
		/// </summary>
		private Task StartImageStreamLoopAsync(CancellationToken cancellationToken)
		{
			AssertSessionAlive();
			var reply = _context.GrpcClient.ImageStream(cancellationToken: cancellationToken);
			ImageLoop(reply.RequestStream);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Drains the image channel into the stream. TryRead takes queued items, and
		/// WaitToReadAsync parks the loop when the channel is empty. Timeouts and RpcExceptions end
		/// the session unless it is already ending; cancellation is swallowed and the loop
		/// re-checks the token.
		/// </summary>
		private async Task ImageLoop(IAsyncStreamWriter<PluginCommandWrapper> stream)
		{
			var token = _sessionLifetime.Token;
			while (!token.IsCancellationRequested)
			{
				if (_imageChannel.Reader.TryRead(out var msg))
				{
					try
					{
						await stream.WriteAsync(msg, token);
					}
					catch (TimeoutException)
					{
						// Timeout of the stream – most likely a network issue
						if (!token.IsCancellationRequested) await EndSessionAsync();
						return;
					}
					catch (RpcException ex)
					{
						// Stream unavailable - usually network issue
						if (!token.IsCancellationRequested) await EndSessionAsync();
						_context.Logger.LogWarning(ex, "Rpc exception in image stream");
						return;
					}
					catch (OperationCanceledException)
					{
						// Session canceled gracefully
					}
					catch (Exception ex)
					{
						_context.Logger.LogDebug("{A0}", ex);
						await EndSessionAsync();
						break;
					}
				}

				if (!token.IsCancellationRequested && !await _imageChannel.Reader.WaitToReadAsync(token))
					break;
			}
		}

		/// <summary>
		/// Same pattern as the image stream, feeding MetadataLoop from the metadata channel.
		/// </summary>
		private Task StartMetadataStreamLoopAsync(CancellationToken cancellationToken)
		{
			AssertSessionAlive();
			var reply = _context.GrpcClient.MetadataStream(cancellationToken: cancellationToken);
			MetadataLoop(reply.RequestStream);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Mirrors ImageLoop for the metadata channel, with the same exception handling and the
		/// same way of ending the session.
		/// </summary>
		private async Task MetadataLoop(IAsyncStreamWriter<PluginCommandWrapper> stream)
		{
			var token = _sessionLifetime.Token;
			while (!token.IsCancellationRequested)
			{
				if (_metadataChannel.Reader.TryRead(out var msg))
				{
					try
					{
						await stream.WriteAsync(msg, token);
					}
					catch (TimeoutException)
					{
						// Timeout of the stream – most likely a network issue
						if (!token.IsCancellationRequested) await EndSessionAsync();
						return;
					}
					catch (RpcException ex)
					{
						// Stream unavailable - usually network issue
						if (!token.IsCancellationRequested) await EndSessionAsync();
						_context.Logger.LogWarning(ex, "Rpc exception in metadata stream");
						return;
					}
					catch (OperationCanceledException)
					{
						// Session canceled gracefully
					}
					catch (Exception ex)
					{
						_context.Logger.LogDebug("{A0}", ex);
						await EndSessionAsync();
						break;
					}
				}
				if (!token.IsCancellationRequested && !await _metadataChannel.Reader.WaitToReadAsync(token))
					break;
			}
		}

		/// <summary>
		/// Opens one bidirectional call. Commands are read from its response stream, and return
		/// values are written to its request stream, each by its own loop.
		/// </summary>
		private Task StartCommandLoopAsync(CancellationToken cancellationToken)
		{
			AssertSessionAlive();
			var reply = _context.GrpcClient.PluginCommandStream(cancellationToken: cancellationToken);
			ReadCommandLoop(reply.ResponseStream);
			WriteCommandReturnValuesLoop(reply.RequestStream);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Each received command pushes the reset deadline another ClientResetTimeout forward.
		/// Serial commands keep their order through the dispatcher. All others start HandleCommand
		/// without awaiting it, so they run concurrently and their replies may leave out of order,
		/// matched by the MessageId set in HandleCommand.
		/// </summary>
		private async Task ReadCommandLoop(IAsyncStreamReader<PluginCommandWrapper> inStream)
		{
			var token = _sessionLifetime.Token;
			try
			{
				while (!token.IsCancellationRequested && await inStream.MoveNext(token))
				{
					_resetTimer.Change(TimeConstants.ClientResetTimeout, Timeout.InfiniteTimeSpan);
					
					var pluginCommand = inStream.Current;

					// serial commands are processed in order by the dispatcher
					if (SerialCommandDispatcher.IsSerialCommand(pluginCommand))
						_serialCommandDispatcher.Enqueue(pluginCommand);
					else
						HandleCommand(pluginCommand, token);
				}
			}
			catch (TimeoutException)
			{
				// Timeout of the stream – most likely a network issue
				if (!token.IsCancellationRequested) await EndSessionAsync();
			}
			catch (RpcException ex)
			{
				// Stream unavailable - usually network issue
				if (!token.IsCancellationRequested) await EndSessionAsync();
				
				_context.Logger.LogWarning(ex, "Rpc exception in command stream");
			}
			catch (OperationCanceledException)
			{
				// Session canceled gracefully
			}
			catch (Exception ex)
			{
				_context.Logger.LogDebug("{A0}", ex);
				await EndSessionAsync();
			}
		}

		/// <summary>
		/// Produces exactly one reply per command unless the handler is cancelled or times out.
		/// Cancellation sends nothing, and a timeout ends the session. Any other exception becomes
		/// a ProcessingError reply that carries the exception message.
		/// </summary>
		private async Task HandleCommand(PluginCommandWrapper command, CancellationToken cancellationToken)
		{
			AssertSessionAlive();
			PluginCommandReturnValue returnValue;
			try
			{
				returnValue = await _context.CommandHandler!(command, cancellationToken);
			}
			catch (OperationCanceledException)
			{
				// Task cancelled gracefully
				return;
			}
			catch (TimeoutException)
			{
				//Timeout during command execution
				if (!cancellationToken.IsCancellationRequested)
					await EndSessionAsync();
				return;
			}
			catch (Exception ex)
			{
				_context.Logger.LogError(ex, "Error while handling command (CommandType: {CommandType})", command.GenericParameterCase);
				System.Diagnostics.Trace.WriteLine(ex);
				returnValue = new PluginCommandReturnValue
				{
					Status = PluginCommandReturnValue.Types.PluginCommandStatus.ProcessingError,
					InfoMessage = ex.Message
				};
			}

			// Copied onto every reply, including error replies, so the server can pair it with its
			// request.
			returnValue.MessageId = command.MessageId;
			WarnIfReturnValue(command, returnValue);

			// message is too large to send
			var messageSize = returnValue.CalculateSize();
			// An oversized reply is swapped for a small ProcessingError that keeps the MessageId,
			// so the server still gets an answer instead of a failed write.
			if (messageSize > IntConstants.GrpcMaxMessageSize)
			{
				_context.Logger.LogWarning(
					"Prevented a gRPC message (PluginCommandReturnValue) of size {sz} B from being sent that is larger than the limit of 4 MB.",
					messageSize);
				returnValue = new PluginCommandReturnValue
				{
					Status = PluginCommandReturnValue.Types.PluginCommandStatus.ProcessingError,
					MessageId = command.MessageId,
					InfoMessage = $"Message too large (Maximum size: 4 MB, Actual size: {messageSize} B)"
				};
			}

			await _pendingResponses.Writer.WriteAsync(returnValue, cancellationToken);
		}

		/// <summary>
		/// Warns when a reply carries content but the command is not in IsWhiteListedForTimeout's
		/// list. The text joins the cases, for example a plugin command whose params case is X is
		/// reported as "PluginCommandParams (X)".
		/// </summary>
		private void WarnIfReturnValue(PluginCommandWrapper command, PluginCommandReturnValue returnValue)
		{
			if (returnValue.ContentCase != PluginCommandReturnValue.ContentOneofCase.None &&
			    !IsWhiteListedForTimeout(command))
			{
				var param = command.GenericParameterCase;
				var pluginParam = command.PluginCommandParams?.CommandParamsCase;
				var moduleParam = command.ModuleCommandParams?.CommandParamsCase;
				var infoMsg = $"{param}";
				if (pluginParam != null)
					infoMsg += $" ({pluginParam})";
				if (moduleParam != null)
					infoMsg += $" ({moduleParam})";
				_context.Logger.LogWarning(
					"Command {cmd} is not white-listed as a network command with timeout.", infoMsg);
			}
		}

		/// <summary>
		/// True when any of the listed parameter groups is set on the command.
		/// </summary>
		private static bool IsWhiteListedForTimeout(PluginCommandWrapper command)
		{
			if (command.PluginListInstancesParams != null
			    || command.PluginListParams != null
			    || command.PluginListInstancesParams != null
			    || command.ModuleListParams != null
			    || command.ModuleCommandParams?.BaseModuleCommandParam?.ListSubmodulesParams != null
			    || command.ModuleCommandParams?.ImageModuleCommandParam?.ListImageStreamParams != null
			    || command.ModuleCommandParams?.IoModuleCommandParam?.OnGetInputStateParams != null
			    || command.ModuleCommandParams?.IoModuleCommandParam?.OnGetOutputStateParams != null
			    || command.PublicFileParams != null
			    || command.ValidateSettingsParams != null
			   )
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// The only writer of the command stream's request side. It waits for queued replies and
		/// writes them one at a time. An RpcException other than Unavailable falls to the last
		/// catch, is logged as an error and also ends the session.
		/// </summary>
		private async Task WriteCommandReturnValuesLoop(IClientStreamWriter<PluginCommandReturnValue> outStream)
		{
			var token = _sessionLifetime.Token;
			try
			{
				while (!token.IsCancellationRequested && await _pendingResponses.Reader.WaitToReadAsync(token))
				{
					var returnValue = await _pendingResponses.Reader.ReadAsync(token);
					await outStream.WriteAsync(returnValue, token);
				}
			}
			catch (OperationCanceledException)
			{
				// Session canceled gracefully
			}
			catch (TimeoutException)
			{
				// Timeout of the stream – most likely a network issue
				if (!token.IsCancellationRequested) await EndSessionAsync();
			}
			catch (RpcException ex) when (ex.StatusCode == StatusCode.Unavailable)
			{
				// Stream unavailable - usually network issue
				if (!token.IsCancellationRequested) await EndSessionAsync();
			}
			catch (Exception ex)
			{
				_context.Logger.LogError(ex, "Error while writing command return value");
				if (!token.IsCancellationRequested) await EndSessionAsync();
			}
		}

		/// <summary>
		/// Sends a unary command with a deadline of now plus timeout. Every failure is turned into
		/// a return value instead of an exception. Oversize messages are never sent; Unavailable
		/// ends the session; an exceeded deadline gives CommandTimedOut; other RPC errors and
		/// cancellation, such as a call made after the session ended, give ConnectionError.
		/// </summary>
		public async Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command,
			TimeSpan timeout)
		{
			var token = _sessionLifetime.Token;
			try
			{
				var messageSize = command.CalculateSize();

				// message is too large to send
				if (messageSize > IntConstants.GrpcMaxMessageSize)
				{
					_context.Logger.LogWarning(
						"Prevented a gRPC message (PluginCommandWrapper) of size {sz} B from being sent that is larger than the limit of 4 MB.",
						messageSize);
					return new PluginCommandReturnValue
					{
						Status = PluginCommandReturnValue.Types.PluginCommandStatus.ProcessingError,
						MessageId = command.MessageId,
						InfoMessage = $"Message too large (Maximum size: 4 MB, Actual size: {messageSize} B)"
					};
				}

				var ret = await _context.GrpcClient.UnaryCommandAsync(command, default,
					DateTime.UtcNow + timeout, token);
				
				return ret;
			}
			catch (RpcException ex)
			{
				if (ex.StatusCode == StatusCode.Unavailable)
					// network issue
					await EndSessionAsync();
				if (ex.StatusCode == StatusCode.DeadlineExceeded)
				{
					//save deadline exceeded command  
					switch (command.GenericParameterCase)
					{
						case PluginCommandWrapper.GenericParameterOneofCase.PluginCommandParams:
							Console.WriteLine(command.PluginCommandParams.CommandParamsCase.ToString());
							break;
						case PluginCommandWrapper.GenericParameterOneofCase.ModuleCommandParams:
							Console.WriteLine(command.ModuleCommandParams.CommandParamsCase.ToString());
							break;
					}
					
					// command timeout
					return new PluginCommandReturnValue
					{
						Status = PluginCommandReturnValue.Types.PluginCommandStatus.CommandTimedOut,
						InfoMessage = ex.Message
					};
				}

				return new PluginCommandReturnValue
				{
					Status = PluginCommandReturnValue.Types.PluginCommandStatus.ConnectionError,
					InfoMessage = ex.Message
				};
			}
			catch (TimeoutException ex)
			{
				//server timeout
				return new PluginCommandReturnValue
				{
					Status = PluginCommandReturnValue.Types.PluginCommandStatus.CommandTimedOut,
					InfoMessage = ex.Message
				};
			}
			catch (OperationCanceledException ex)
			{
				return new PluginCommandReturnValue
				{
					Status = PluginCommandReturnValue.Types.PluginCommandStatus.ConnectionError,
					InfoMessage = ex.Message
				};
			}
		}

		/// <summary>
		/// Oversize messages are dropped after a warning, with no error given to the caller.
		/// </summary>
		public async Task PushImageAsync(PluginCommandWrapper command)
		{
			AssertSessionAlive();
			
			var messageSize = command.CalculateSize();
			// message is too large to send
			if (messageSize > IntConstants.GrpcMaxMessageSize)
			{
				_context.Logger.LogWarning(
					"Prevented a gRPC message (PluginCommandWrapper) of size {sz} B from being sent that is larger than the limit of 4 MB.",
					messageSize);
				return;
			}

			// Plugin messages (metadata frames) go to the larger metadata channel and everything else to the image
			// channel; both are written through the session token, so pushing after the session
			// ends throws.
			if (command.GenericParameterCase == PluginCommandWrapper.GenericParameterOneofCase.PluginMessage)
			{
				await _metadataChannel.Writer.WriteAsync(command, _sessionLifetime.Token);
			}
			else
			{
				await _imageChannel.Writer.WriteAsync(command, _sessionLifetime.Token);
			}
		}

		/// <summary>
		/// Registers first and rejects three sentinel ids with NotSupportedException, which the
		/// outer ConnectAsync turns into false. Only after a valid id does it open the image,
		/// command and metadata streams in that order; each start returns without waiting for its
		/// loop.
		/// </summary>
		public async Task ConnectAsync(CancellationToken cancellationToken)
		{
			AssertSessionAlive();

			// register
			var id = (Guid)await _context.GrpcClient.RegisterAsync(_context.ClientInfo, cancellationToken: cancellationToken);
			if (id == GuidConstants.SelroLix81Required)
			{
				_context.Logger.LogError("Connection refused: Using MeldaTro requires G-Core 8.1 or later.");
				throw new NotSupportedException("Connection refused");
			}
			if (id == GuidConstants.ErrorGrpcApiVersion)
			{
				_context.Logger.LogError(
					"Connection refused: Unsupported G-Remote-Api version. Please update the client to use a compatible version.");
				throw new NotSupportedException("Connection refused: API version mismatch");
			}

			if (id == Guid.Empty)
			{
				_context.Logger.LogWarning("Connection refused: Another client with ID {id} is already connected to the server. Consider changing the ClientId in appsettings.json.", _context.ClientInfo.ClientId.GetValue());
				throw new NotSupportedException("Connection refused");
			}

			await StartImageStreamLoopAsync(cancellationToken);
			await StartCommandLoopAsync(cancellationToken);
			await StartMetadataStreamLoopAsync(cancellationToken);
		}

		/// <summary>
		/// May be called from every loop, the reset timer and StopAsync at once. The early return
		/// handles calls after the end, and waiting on the lock with the session token makes late
		/// waiters throw OperationCanceledException once the first caller cancels, so Cancel and
		/// OnSessionEnded run only once.
		/// </summary>
		public async Task EndSessionAsync()
		{
			var token = _sessionLifetime.Token;
			if (token.IsCancellationRequested)
			{
				//session not alive, do nothing
				return;
			}

			try
			{
				await _lifetimeLock.WaitAsync(token);
				try
				{
					//only cancel when session is alive
					//since this may be called more than one time and from multiple loops before the session is cancelled
					_sessionLifetime.Cancel();
					_context.Owner.OnSessionEnded(this);
				}
				finally
				{
					_lifetimeLock.Release();
				}
			}
			catch (OperationCanceledException)
			{
				// do nothing, session already ended
			}
		}

		/// <summary>
		/// Guards the stream starts, HandleCommand, PushImageAsync and ConnectAsync, so none of
		/// them runs after cancellation.
		/// </summary>
		private void AssertSessionAlive()
		{
			if (_sessionLifetime.IsCancellationRequested)
				throw new InvalidOperationException("Session already ended");
		}

		/// <summary>
		/// Stops both timers and the serial dispatcher; the owner calls this from OnSessionEnded
		/// after the session token has been cancelled.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposing) return;

			_resetTimer.Dispose();
			_droppedCheck.Dispose();
			_serialCommandDispatcher.Dispose();
		}

		/// <summary>
		/// Called by the owner when the current session ends.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}
	}
}
