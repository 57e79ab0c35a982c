/*
 * Opens a packet channel connection over HTTP from an HttpClient. A GET request carries Upgrade
 * and Connection headers naming the packet-channel protocol, and the caller may adjust it before
 * sending. The response must be 101 Switching Protocols and must name the same protocol in its
 * Upgrade header. The response body stream is then wrapped in a PacketChannelStream and a
 * client-side multiplexer, which are returned together with the server's connection id.
 */
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;

namespace Alvezo.Streaming;

public static class PacketChannelClientExtensions
{
  public static readonly ProductHeaderValue ProtocolHeaderValue = new ProductHeaderValue("packet-channel");

  public const string DefaultUrlPath = "/packet-stream";

  public const string Protocol = "packet-channel";

  public static Task<PacketClientConnection> ConnectPacketChannelAsync(this HttpClient client,
    Action<HttpRequestMessage> configureRequest,CancellationToken cancel, ILogger logger)
  {
    // Throws ArgumentException when the client has no BaseAddress; the leading slash in the
    // default path replaces any path that BaseAddress holds.
    return client.ConnectPacketChannelAsync(
      new Uri(client.BaseAddress ?? throw new ArgumentException("client has no BaseAddress", nameof(client)),
        DefaultUrlPath), configureRequest, cancel, logger);
  }

  static void AddUpgradeHeaders(HttpRequestMessage request)
  {
    request.Headers.Upgrade.Add(ProtocolHeaderValue);
    request.Headers.Connection.Add("upgrade");
  }
  public static Task<PacketClientConnection> ConnectPacketChannelAsync(this HttpClient client, Uri uri, Action<HttpRequestMessage> configureRequest,CancellationToken cancel, ILogger logger)
  {
    var request = new HttpRequestMessage(HttpMethod.Get, uri);
    AddUpgradeHeaders(request);
    // Runs after the upgrade headers are added, so the callback can see or change them.
    configureRequest(request);
    return client.ConnectPacketChannelAsync(request, cancel, logger);
  }

  public static async Task<PacketClientConnection> ConnectPacketChannelAsync(this HttpClient client, HttpRequestMessage request,CancellationToken cancel,ILogger logger)
  {
    // ResponseHeadersRead returns as soon as the headers arrive, leaving the body stream open for
    // packet traffic.
    var r = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead,cancel);
    if (r.StatusCode != System.Net.HttpStatusCode.SwitchingProtocols)
    {
      throw new HttpRequestException($"Connection upgrade failed. Server returned {r.StatusCode}");
    }

    if (!r.Headers.Upgrade.Contains(ProtocolHeaderValue))
    {
      throw new HttpRequestException("unknown protocol returned by server");
    }
    //read the connection id
    var streamId = Guid.Empty;
    if (r.Headers.TryGetValues("Connection-Id", out var values))
    {
      var val = values.FirstOrDefault();
      if (string.IsNullOrEmpty(val)) throw new HttpRequestException("Connection-Id is empty");
      if (!Guid.TryParse(val, out streamId)) throw new HttpRequestException("Connection-Id header is not a valid Guid");
    }


    var stream = new PacketChannelStream(await r.Content.ReadAsStreamAsync(cancel),1024*1024*512);
    
    var mux = new ClientStreamPacketMux(stream, logger);
    return new PacketClientConnection(streamId, mux);
  }
}

public sealed record PacketClientConnection(Guid ConnectionId, IClientPacketTransport Transport) :IDisposable
{
  /// <summary>
  /// Reports connected until the transport's ConnectionClosed token is cancelled.
  /// </summary>
  public bool IsConnected => Transport.ConnectionClosed.IsCancellationRequested == false;
  public void Dispose()
  {
    (Transport as IDisposable)?.Dispose();
  }
}
