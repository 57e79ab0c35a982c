// Part of the camera stand-in: an RTSP server (OPTIONS, DESCRIBE with Digest authentication, SETUP, PLAY,
// GET_PARAMETER, TEARDOWN) that sends RTP interleaved on the RTSP connection: track 1 the H.264 clip in a loop
// (STAP-A for SPS/PPS, FU-A for the IDR, single NAL units for P frames), track 2 ONVIF metadata XML every second.
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace CameraStandIn;

internal class RtspServer : IDisposable
{
    private readonly Camera _camera;
    private readonly TcpListener _listener;
    private readonly CancellationTokenSource _stop = new();

    public RtspServer(Camera camera, int port)
    {
        _camera = camera;
        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        _ = AcceptAsync();
    }

    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

    private async Task AcceptAsync()
    {
        while (!_stop.IsCancellationRequested)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(_stop.Token); }
            catch { return; }
            _ = Task.Run(() => ServeAsync(client));
        }
    }

    private async Task ServeAsync(TcpClient client)
    {
        using var connection = client;
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(_stop.Token);
        var stream = client.GetStream();
        var writeLock = new SemaphoreSlim(1, 1);
        var channels = new Dictionary<string, int>();
        var session = Convert.ToHexString(RandomNumberGenerator.GetBytes(4));
        var reader = new StreamReader(stream, Encoding.ASCII);
        try
        {
            while (!cts.IsCancellationRequested)
            {
                var first = await reader.ReadLineAsync(cts.Token);
                if (first == null) break;
                if (first.Length == 0) continue;
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var line = await reader.ReadLineAsync(cts.Token); !string.IsNullOrEmpty(line); line = await reader.ReadLineAsync(cts.Token))
                {
                    var colon = line.IndexOf(':');
                    if (colon > 0) headers[line[..colon].Trim()] = line[(colon + 1)..].Trim();
                }
                var parts = first.Split(' ');
                var method = parts[0];
                var url = parts.Length > 1 ? parts[1] : "";
                var extra = "";
                var body = "";
                var status = "200 OK";
                if (method != "OPTIONS" && !_camera.Authorized(headers.GetValueOrDefault("Authorization") ?? "", method))
                {
                    status = "401 Unauthorized";
                    extra = $"WWW-Authenticate: Digest realm=\"CameraStandIn\", nonce=\"{Convert.ToHexString(RandomNumberGenerator.GetBytes(8))}\"\r\n";
                }
                else if (method == "OPTIONS")
                    extra = "Public: OPTIONS, DESCRIBE, SETUP, PLAY, GET_PARAMETER, TEARDOWN\r\n";
                else if (method == "DESCRIBE")
                {
                    var baseUrl = url.TrimEnd('/') + "/";
                    extra = $"Content-Base: {baseUrl}\r\nContent-Type: application/sdp\r\n";
                    var sps = Convert.ToBase64String(Media.Sps().ToArray());
                    var pps = Convert.ToBase64String(Media.Pps().ToArray());
                    body = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=CameraStandIn\r\nc=IN IP4 127.0.0.1\r\nt=0 0\r\n" +
                           "m=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\n" +
                           $"a=fmtp:96 packetization-mode=1;profile-level-id=42C01E;sprop-parameter-sets={sps},{pps}\r\na=control:trackID=1\r\n" +
                           "m=application 0 RTP/AVP 107\r\na=rtpmap:107 vnd.onvif.metadata/90000\r\na=control:trackID=2\r\n";
                }
                else if (method == "SETUP")
                {
                    var transport = headers.GetValueOrDefault("Transport") ?? "";
                    var interleaved = transport.Split(';').FirstOrDefault(t => t.StartsWith("interleaved="));
                    if (interleaved == null)
                        status = "461 Unsupported Transport";
                    else
                    {
                        channels[url.EndsWith("trackID=2") ? "metadata" : "video"] = int.Parse(interleaved[12..].Split('-')[0]);
                        extra = $"Transport: RTP/AVP/TCP;unicast;{interleaved}\r\nSession: {session};timeout=60\r\n";
                    }
                }
                else if (method == "PLAY")
                {
                    extra = $"Session: {session}\r\n";
                }
                else if (method == "TEARDOWN")
                    cts.Cancel();
                var answer = $"RTSP/1.0 {status}\r\nCSeq: {headers.GetValueOrDefault("CSeq")}\r\n{extra}" +
                             (body.Length > 0 ? $"Content-Length: {Encoding.ASCII.GetByteCount(body)}\r\n" : "") + "\r\n" + body;
                await writeLock.WaitAsync(_stop.Token);
                try { await stream.WriteAsync(Encoding.ASCII.GetBytes(answer), _stop.Token); }
                finally { writeLock.Release(); }
                if (method == "PLAY" && status == "200 OK")
                {
                    if (channels.TryGetValue("video", out var video)) _ = SendVideoAsync(stream, writeLock, video, cts.Token);
                    if (channels.TryGetValue("metadata", out var metadata)) _ = SendMetadataAsync(stream, writeLock, metadata, cts.Token);
                }
            }
        }
        catch (Exception e) when (e is IOException or OperationCanceledException or SocketException) { }
        finally { cts.Cancel(); }
    }

    private static async Task SendPacketAsync(Stream stream, SemaphoreSlim writeLock, int channel, int payloadType, ushort sequence,
        uint timestamp, bool marker, byte[] payload, CancellationToken token)
    {
        var packet = new byte[4 + 12 + payload.Length];
        var length = 12 + payload.Length;
        packet[0] = (byte)'$'; packet[1] = (byte)channel; packet[2] = (byte)(length >> 8); packet[3] = (byte)length;
        packet[4] = 0x80; packet[5] = (byte)((marker ? 0x80 : 0) | payloadType);
        packet[6] = (byte)(sequence >> 8); packet[7] = (byte)sequence;
        packet[8] = (byte)(timestamp >> 24); packet[9] = (byte)(timestamp >> 16); packet[10] = (byte)(timestamp >> 8); packet[11] = (byte)timestamp;
        packet[12] = 0x12; packet[13] = 0x34; packet[14] = 0x56; packet[15] = (byte)payloadType;
        payload.CopyTo(packet, 16);
        await writeLock.WaitAsync(token);
        try { await stream.WriteAsync(packet, token); }
        finally { writeLock.Release(); }
    }

    private static async Task SendVideoAsync(Stream stream, SemaphoreSlim writeLock, int channel, CancellationToken token)
    {
        ushort sequence = 0;
        try
        {
            for (var n = 0; !token.IsCancellationRequested; n++)
            {
                var index = n % Media.ClipFrames;
                var timestamp = (uint)(n * 90000 / Media.FramesPerSecond);
                var nal = Media.Frame(index, n / Media.ClipFrames);
                if (index == 0)
                {
                    byte[] sps = Media.Sps(), pps = Media.Pps();
                    byte[] stap = [0x78, (byte)(sps.Length >> 8), (byte)sps.Length, .. sps, (byte)(pps.Length >> 8), (byte)pps.Length, .. pps];
                    await SendPacketAsync(stream, writeLock, channel, 96, sequence++, timestamp, false, stap, token);
                    for (var offset = 1; offset < nal.Length; offset += 1000)
                    {
                        var end = Math.Min(nal.Length, offset + 1000);
                        var fuHeader = (byte)((offset == 1 ? 0x80 : 0) | (end == nal.Length ? 0x40 : 0) | (nal[0] & 0x1f));
                        byte[] fu = [(byte)((nal[0] & 0xe0) | 28), fuHeader, .. nal[offset..end]];
                        await SendPacketAsync(stream, writeLock, channel, 96, sequence++, timestamp, end == nal.Length, fu, token);
                    }
                }
                else
                    await SendPacketAsync(stream, writeLock, channel, 96, sequence++, timestamp, true, nal, token);
                await Task.Delay(1000 / Media.FramesPerSecond, token);
            }
        }
        catch (Exception e) when (e is IOException or OperationCanceledException or SocketException or ObjectDisposedException) { }
    }

    private async Task SendMetadataAsync(Stream stream, SemaphoreSlim writeLock, int channel, CancellationToken token)
    {
        ushort sequence = 0;
        try
        {
            for (var n = 0; !token.IsCancellationRequested; n++)
            {
                var xml = Media.Utf8(Media.MetadataXml(_camera.InputState, n));
                var timestamp = (uint)(n * 90000);
                // Two packets per document, so the receiver has to join them up to the marker bit.
                var half = xml.Length / 2;
                await SendPacketAsync(stream, writeLock, channel, 107, sequence++, timestamp, false, xml[..half], token);
                await SendPacketAsync(stream, writeLock, channel, 107, sequence++, timestamp, true, xml[half..], token);
                await Task.Delay(1000, token);
            }
        }
        catch (Exception e) when (e is IOException or OperationCanceledException or SocketException or ObjectDisposedException) { }
    }

    public void Dispose()
    {
        _stop.Cancel();
        _listener.Stop();
    }
}
