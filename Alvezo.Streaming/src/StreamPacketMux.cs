/*
 * Multiplexes many channels over one PacketChannelStream. Handlers sit in a concurrent dictionary
 * keyed by channel id. Outgoing packets are written straight to the stream with their id, while
 * HandleOne reads exactly one incoming packet and dispatches it to its channel's handler. A
 * zero-length packet signals a channel close, so ordinary writes must not be empty. Any failure
 * while reading or dispatching cancels ConnectionClosed before the exception is rethrown.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;

namespace Alvezo.Streaming;

public abstract partial class StreamPacketMux : IChannelMux
{
    private PacketChannelStream _stream;

    private readonly ConcurrentDictionary<uint, IPacketChannelHandler> _channels;
    private readonly object _disposeLock;
    private readonly CancellationTokenSource _connectionClosed;
    private readonly ILogger _logger;
    /// <summary>
    /// Allows only one HandleOne to read at a time, because every read overwrites the stream's
    /// Channel and Payload.
    /// </summary>
    private readonly SemaphoreSlim _handleOneSemaphore;

    private bool _disposed;

    protected StreamPacketMux(PacketChannelStream stream, ILogger logger)
    {
        _stream = stream;
        _channels = new ConcurrentDictionary<uint, IPacketChannelHandler>();
        _disposeLock = new object();
        _connectionClosed = new CancellationTokenSource();
        _logger = logger;
        _handleOneSemaphore = new SemaphoreSlim(1, 1);
    }

    protected ConcurrentDictionary<uint, IPacketChannelHandler> Channels => _channels;

    public CancellationToken ConnectionClosed => _connectionClosed.Token;

    public ValueTask CloseChannelAsync(uint id, CancellationToken cancel)
    {
        // Removing first makes closing idempotent: a second close, or a close for an unknown id,
        // does nothing and sends no packet.
        if (!Channels.TryRemove(id, out var channel))
        {
            return ValueTask.CompletedTask;
        }

        return CloseChannelInternalAsync(id, channel, cancel);
    }
    
    protected async ValueTask CloseChannelInternalAsync(uint id, IPacketChannelHandler channel, CancellationToken cancel)
    {
        try
        {
            // The empty packet tells the peer that the channel is closed; the handler's
            // OnCloseAsync still runs if this write fails, and errors it raises are logged rather
            // than thrown.
            await _stream.WriteAsync(id, ArraySegment<byte>.Empty, cancel);
        }
        finally
        {
            try
            {
                await channel.OnCloseAsync(cancel);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error closing channel {ChannelId} {message}", id, e.Message);
            }
        }
    }

    ValueTask IChannelMux.WriteAsync(uint channel, ArraySegment<byte> data, CancellationToken cancel)
    {
        // Rejected because an empty payload would reach the peer as a close.
        if (data.Count == 0)
        {
            ThrowZeroLengthPacket();
        }
        
        return new ValueTask(_stream.WriteAsync(channel, data, cancel));
    }

    ValueTask IChannelMux.WriteAsync(uint channel, SegmentedPacket2 data, CancellationToken cancel)
    {
        if (data.CalculateTotalPacketLength() == 0)
        {
            ThrowZeroLengthPacket();
        }
        
        return new ValueTask(_stream.WriteAsync(channel, data, cancel));
    }

    [DoesNotReturn]
    static void ThrowZeroLengthPacket()
    {
        throw new InvalidOperationException("packet of zero length is not allowed");
    }

    public async ValueTask<PacketMuxReadResult> HandleOne(CancellationToken cancel)
    {
        await _handleOneSemaphore.WaitAsync(cancel);

        try
        {
            if (!await _stream.ReadOneAsync(cancel))
            {
                return new PacketMuxReadResult
                {
                    ResultType = PacketMuxResultType.StreamClosed,
                };
            }

            var channelId = _stream.Channel;
            
            // A packet for an unregistered id is consumed and skipped, and the caller decides what
            // to do.
            if (!Channels.TryGetValue(channelId, out var channelHandler))
            {
                return new PacketMuxReadResult
                {
                    ResultType = PacketMuxResultType.UnknownChannel,
                    Channel = channelId,
                };
            }

            // Closing here removes the handler, sends an empty packet back to the peer and calls
            // the handler's OnCloseAsync.
            if (_stream.Payload.Count == 0)
            {
                // zero length packets are used by this library for closing channels
               await CloseChannelAsync(channelId, cancel);
                return new PacketMuxReadResult
                {
                    ResultType = PacketMuxResultType.ChannelClosed,
                    Channel = channelId,
                };
            }

            // The payload is passed without copying; a handler that needs it after returning must
            // copy it, because the next read moves past it.
            await channelHandler.HandleAsync(_stream.Payload, cancel);

            return new PacketMuxReadResult
            {
                ResultType = PacketMuxResultType.Ok,
                Channel = channelId,
            };
        }
        catch
        {
            // The semaphore wait sits before the try, so only errors from reading, dispatching or
            // closing reach here.
            await _connectionClosed.CancelAsync();
            throw;
        }
        finally
        {
            _handleOneSemaphore.Release();
        }
    }

    
    protected virtual void Dispose(bool disposing)
    {
        // The lock and the flag make repeated or concurrent Dispose calls run the teardown only
        // once.
        lock (_disposeLock)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;

            if (disposing)
            {
                _connectionClosed.Cancel();
                _connectionClosed.Dispose();
                
                _stream.Dispose();
                
                // Handlers are disposed only if they implement IDisposable; OnCloseAsync is not
                // called here.
                foreach (var (id, channel) in Channels)
                {
                    try
                    {
                        (channel as IDisposable)?.Dispose();
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Error disposing channel handler {ChannelHandler}", channel.GetType().Name);
                    }
                }
                Channels.Clear();
            }
        }
    }
    
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Notifies every registered handler and collects failures, so one handler that throws does not
    /// stop the rest. The stream is then closed and ConnectionClosed cancelled, even when a handler
    /// threw. Handlers stay registered in Channels.
    /// </summary>
    public async Task CloseAsync(CancellationToken cancel)
    {
        try
        {
            List<Exception>? exceptions = null;
            foreach (var (id, channel) in Channels)
            {
                try
                {
                    await channel.OnCloseAsync(cancel);
                }
                catch (Exception e)
                {
                    exceptions ??= new List<Exception>();
                    exceptions.Add(e);
                }
            }
            if(exceptions is not null)
            {
                throw new AggregateException(exceptions);
            }
        }
        finally
        {
            _stream.Close();
            _connectionClosed.Cancel(true);
        }
    }
}
