/*
 * Connects the server and client ends of each channel inside one process, with no stream between
 * them. CreateChannel assigns an id and stores the server handler with a server-side writer.
 * AttachChannel then builds the client-side writer and cross-links the two, so a write on either
 * writer calls HandleAsync on the other end's handler directly. Each Channel object is locked
 * while its links change. A close from the server side or a detach from the client side removes
 * the entry and notifies both handlers.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Immutable;

namespace Alvezo.Streaming;


public class InMemoryPacketMux : IServerPacketTransport, IClientPacketTransport, IDisposable
{
  private readonly ConcurrentDictionary<uint, Channel> _channels = new ();

  /// <summary>
  /// Incremented before use, so the first id handed out is 1.
  /// </summary>
  private uint _nextChannelId = 0;

  private readonly CancellationTokenSource _connectionClosed = new ();
  public CancellationToken ConnectionClosed =>_connectionClosed.Token;

  private async Task CloseServerChannelAsync(uint channel, CancellationToken cancel)
  {
    Console.WriteLine(_channels.Count + " channels");
    if (_channels.TryRemove(channel, out var c))
    {
      var by = c.ServerChannelWriter.Consumer;
      if (by!=null) await by.OnCloseAsync(cancel);
      await c.ServerHandler.OnCloseAsync(cancel);
      c.Dispose();
    }
  }

  public IPacketChannelWriter CreateChannel(IPacketChannelHandler handler)
  {
    var id = Interlocked.Increment(ref _nextChannelId);
    var serverChannelWriter = new InMemoryMuxChannelWriter(this, id, true);
    _channels.TryAdd(id, new Channel(handler, serverChannelWriter) );
    return serverChannelWriter;
  }

  public IPacketChannelWriter AttachChannel(uint id, IPacketChannelHandler handler)
  {
    if (!_channels.TryGetValue(id, out var c)) throw new InvalidOperationException("Channel not found");
    lock (c)
    {
      // Runs under the channel lock, so each created channel can be attached only once even when
      // attaches race.
      if (c.ClientChannel != null) throw new InvalidOperationException("Channel already attached");
      // The client writer delivers to the server handler, and the server writer is rewired to
      // deliver to the client handler; until then its Consumer is null and its writes are dropped.
      c.ClientChannel = new InMemoryMuxChannelWriter(this, id, false) { Consumer = c.ServerHandler };
      c.ServerChannelWriter.Consumer = handler;
      return c.ClientChannel;
    }
  }

  private async ValueTask DetachChannelAsync(uint id, CancellationToken cancel)
  {
    // Removing first means a second detach, or a later server-side close, finds nothing and
    // returns.
    if (!_channels.TryRemove(id, out var c)) return;
    //forbid new reads/writes from other threads
    var onCloseClient = new ValueTask();
    ValueTask onCloseServer;
    lock (c)
    {
      // Both OnCloseAsync calls start inside the lock but are awaited after it, since C# does not
      // allow await inside a lock block.
      onCloseServer = c.ServerHandler.OnCloseAsync(cancel);
      c.ClientChannel = null;
      var by = c.ServerChannelWriter.Consumer;
      if (by != null) onCloseClient = by.OnCloseAsync(cancel);
      c.ServerChannelWriter.Consumer = null;
    }
    await onCloseServer;
    await onCloseClient;
    c.Dispose();
    
  }

  protected void DropChannel(uint id)
  {
    _channels.TryRemove(id, out var _);
  }


  public void Dispose()
  {
    _connectionClosed.Cancel();
    _connectionClosed.Dispose();
    foreach (var (_,c)in _channels) c.Dispose();
    _channels.Clear();
  }


  private class Channel: IDisposable
  {
    public Channel(IPacketChannelHandler serverHandler, InMemoryMuxChannelWriter serverChannelWriter)
    {
      _serverHandler = serverHandler;
      _serverChannelWriter = serverChannelWriter;
    }

    private IPacketChannelHandler _serverHandler;
    private InMemoryMuxChannelWriter _serverChannelWriter;

    public IPacketChannelHandler ServerHandler => _serverHandler;
    public InMemoryMuxChannelWriter ServerChannelWriter => _serverChannelWriter;
    public InMemoryMuxChannelWriter? ClientChannel { get; set; }

    public void Dispose()
    {
      ServerChannelWriter.Dispose();
      ClientChannel?.Dispose();
    }
    
  }



  private class InMemoryMuxChannelWriter : IPacketChannelWriter
  {
    private InMemoryPacketMux _mux;
    private uint _id;
    private bool _isServer;

    private readonly CancellationTokenSource _closed;
    private readonly CancellationToken _closedToken;
    public InMemoryMuxChannelWriter(InMemoryPacketMux mux, uint id, bool isServer)
    {
      _mux = mux;
      _id = id;
      _isServer = isServer;
      _closed = new CancellationTokenSource();
      _closedToken = _closed.Token;
    }
    public IPacketChannelHandler? Consumer { get; set; }

    /// <summary>
    /// Server writers close the whole channel, while client writers only detach; either way
    /// ChannelClosed is signalled afterwards, and any exception from closing is caught here.
    /// </summary>
    public async ValueTask CloseAsync(CancellationToken cancel)
    {
      try
      {
        if (_isServer)
        {
          await _mux.CloseServerChannelAsync(_id, cancel);
        }
        else
        {
          await _mux.DetachChannelAsync(_id, cancel);
        }
        if (!_closed.IsCancellationRequested) await _closed.CancelAsync();

      }
      catch
      {
      }
    }

    public CancellationToken ChannelClosed => _closedToken;

    public uint Id => _id;
    
    public uint MaxPacketSize => uint.MaxValue;

    public ValueTask WriteAsync(ArraySegment<byte> packet, CancellationToken cancel)
    {
      return Consumer?.HandleAsync(packet,cancel) ?? ValueTask.CompletedTask;
    }

    public ValueTask WriteAsync(SegmentedPacket2 packet, CancellationToken cancel)
    {
      if (Consumer == null) return ValueTask.CompletedTask;
      var totalLength = packet.CalculateTotalPacketLength();
      // The pooled array may be larger than requested, so the segment is cut to totalLength; the
      // array goes back to the pool after the consumer's HandleAsync finishes, so the consumer
      // must copy any data it keeps.
      byte[] buffer = ArrayPool<byte>.Shared.Rent(totalLength); ;
      // The copy happens before the local async function because the spans of a ref struct cannot
      // be carried across an await.
      packet.CopyTo(buffer);

      return new ValueTask(ct());

      async Task ct()
      {
        try
        {
          await Consumer.HandleAsync(new ArraySegment<byte>(buffer, 0, totalLength), cancel);
        }
        finally
        {
          ArrayPool<byte>.Shared.Return(buffer);
        }
      }
    }

    public void Dispose()
    {
      _mux.DropChannel(_id);
      if (!_closed.IsCancellationRequested) _closed.Cancel();
      _closed.Dispose();

    }
  }
}
