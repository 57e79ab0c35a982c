// Stands in for RtspClientSharp's RtspClient: RTSP over TCP (OPTIONS, DESCRIBE, SETUP, PLAY) with Basic/Digest
// authentication and RTP interleaved on the RTSP connection; hands each depacketized frame to FrameReceived.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using RtspClientSharp.RawFrames;
using RtspClientSharp.Rtsp;

namespace RtspClientSharp;

public class RtspClient : IDisposable
{
    private TcpClient? _tcp;
    private Stream? _stream;
    private readonly Dictionary<int, RtpTrackParser> _parsers = new();
    private int _cseq;
    private string? _session;
    private string? _authHeader;
    private bool _disposed;

    public RtspClient(ConnectionParameters connectionParameters)
    {
        ConnectionParameters = connectionParameters;
    }

    public ConnectionParameters ConnectionParameters { get; }

    public event EventHandler<RawFrame>? FrameReceived;

    public async Task ConnectAsync(RtspRequestParams requestParams)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        var token = requestParams.Token;
        CloseConnection();
        var uri = ConnectionParameters.ConnectionUri;
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
        timeout.CancelAfter(ConnectionParameters.ReceiveTimeout);
        try
        {
            _tcp = new TcpClient { NoDelay = true };
            await _tcp.ConnectAsync(uri.Host, uri.Port > 0 ? uri.Port : uri.Scheme == "rtsps" ? 322 : 554, timeout.Token);
            _stream = _tcp.GetStream();
            if (uri.Scheme == "rtsps")
            {
                var ssl = new SslStream(_stream, false, (_, _, _, errors) => errors == SslPolicyErrors.None || ConnectionParameters.AllowInvalidCertificates);
                await ssl.AuthenticateAsClientAsync(new SslClientAuthenticationOptions { TargetHost = uri.Host }, timeout.Token);
                _stream = ssl;
            }
            var url = new UriBuilder(uri) { UserName = "", Password = "" }.Uri.ToString();
            await RequestAsync("OPTIONS", url, null, timeout.Token);
            var describe = await RequestAsync("DESCRIBE", url, "Accept: application/sdp\r\n", timeout.Token);
            var baseUrl = describe.Headers.GetValueOrDefault("content-base") ?? url;
            var channel = 0;
            foreach (var media in Sdp.Parse(describe.Body))
            {
                var parser = RtpTrackParser.Create(media, ConnectionParameters.RequiredTracks, f => FrameReceived?.Invoke(this, f));
                if (parser == null) continue;
                var control = media.Control == null ? baseUrl
                    : media.Control.Contains("://") ? media.Control
                    : baseUrl.TrimEnd('/') + "/" + media.Control;
                var setup = await RequestAsync("SETUP", control,
                    $"Transport: RTP/AVP/TCP;unicast;interleaved={channel}-{channel + 1}\r\n", timeout.Token);
                _session ??= setup.Headers.GetValueOrDefault("session")?.Split(';')[0].Trim();
                _parsers[channel] = parser;
                channel += 2;
            }
            if (_parsers.Count == 0)
                throw new RtspClientException("The stream offers none of the required tracks.");
            await RequestAsync("PLAY", baseUrl, "Range: npt=0.000-\r\n", timeout.Token);
        }
        catch (OperationCanceledException) when (!token.IsCancellationRequested)
        {
            throw new RtspClientException("Connection timed out.", new TimeoutException());
        }
        catch (SocketException e)
        {
            throw new RtspClientException("Connection failed: " + e.Message, e);
        }
        catch (IOException e)
        {
            throw new RtspClientException("Connection failed: " + e.Message, e);
        }
    }

    /// <summary>Receives until the server ends the session; a silent server longer than ReceiveTimeout is a timeout.</summary>
    public async Task ReceiveAsync(CancellationToken token)
    {
        ObjectDisposedException.ThrowIf(_disposed, this);
        if (_stream == null)
            throw new RtspClientException("Not connected.");
        var header = new byte[4];
        var keepAlive = DateTime.UtcNow;
        try
        {
            while (true)
            {
                token.ThrowIfCancellationRequested();
                if (DateTime.UtcNow - keepAlive > TimeSpan.FromSeconds(30))
                {
                    keepAlive = DateTime.UtcNow;
                    await WriteRequestAsync("GET_PARAMETER", ConnectionParameters.ConnectionUri.ToString(), null, token);
                }
                if (!await ReadWithTimeoutAsync(header.AsMemory(0, 1), token))
                    return;
                if (header[0] != '$')
                {
                    // An RTSP response (e.g. to the keep-alive) between the RTP packets.
                    await ReadResponseAsync(token, (char)header[0]);
                    continue;
                }
                if (!await ReadWithTimeoutAsync(header.AsMemory(1, 3), token))
                    return;
                var packet = new byte[(header[2] << 8) | header[3]];
                if (!await ReadWithTimeoutAsync(packet, token))
                    return;
                if (_parsers.TryGetValue(header[1], out var parser))
                    parser.ProcessRtp(packet);
            }
        }
        catch (IOException e)
        {
            token.ThrowIfCancellationRequested();
            throw new RtspClientException("Connection lost: " + e.Message, e);
        }
        catch (ObjectDisposedException) when (token.IsCancellationRequested)
        {
            throw new OperationCanceledException(token);
        }
    }

    private async Task<bool> ReadWithTimeoutAsync(Memory<byte> buffer, CancellationToken token)
    {
        using var timeout = CancellationTokenSource.CreateLinkedTokenSource(token);
        timeout.CancelAfter(ConnectionParameters.ReceiveTimeout);
        try
        {
            var read = await _stream!.ReadAtLeastAsync(buffer, buffer.Length, false, timeout.Token);
            return read == buffer.Length;
        }
        catch (OperationCanceledException) when (!token.IsCancellationRequested)
        {
            throw new RtspClientException("Receive timed out.", new TimeoutException());
        }
    }

    private record Response(int Status, Dictionary<string, string> Headers, string Body);

    private async Task<Response> RequestAsync(string method, string url, string? headers, CancellationToken token)
    {
        await WriteRequestAsync(method, url, headers, token);
        var response = await ReadResponseAsync(token, null);
        if (response.Status == 401 && _authHeader == null && response.Headers.TryGetValue("www-authenticate", out var challenge))
        {
            _authHeader = challenge;
            await WriteRequestAsync(method, url, headers, token);
            response = await ReadResponseAsync(token, null);
        }
        if (response.Status == 401)
            throw new InvalidCredentialException("RTSP: invalid credentials.");
        if (response.Status != 200)
            throw new RtspClientException($"RTSP {method} answered {response.Status}.");
        return response;
    }

    private async Task WriteRequestAsync(string method, string url, string? headers, CancellationToken token)
    {
        var sb = new StringBuilder($"{method} {url} RTSP/1.0\r\nCSeq: {++_cseq}\r\nUser-Agent: RtspClientSharp\r\n");
        if (_session != null) sb.Append($"Session: {_session}\r\n");
        if (_authHeader != null) sb.Append($"Authorization: {Authorization(method, url)}\r\n");
        sb.Append(headers).Append("\r\n");
        await _stream!.WriteAsync(Encoding.ASCII.GetBytes(sb.ToString()), token);
    }

    private string Authorization(string method, string url)
    {
        var credentials = ConnectionParameters.Credentials;
        if (!_authHeader!.StartsWith("Digest", StringComparison.OrdinalIgnoreCase))
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{credentials.UserName}:{credentials.Password}"));
        var fields = System.Text.RegularExpressions.Regex.Matches(_authHeader, "(\\w+)=\"?([^\",]*)\"?")
            .ToDictionary(m => m.Groups[1].Value.ToLowerInvariant(), m => m.Groups[2].Value);
        var realm = fields.GetValueOrDefault("realm");
        var nonce = fields.GetValueOrDefault("nonce");
        static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
        var ha1 = Md5($"{credentials.UserName}:{realm}:{credentials.Password}");
        var ha2 = Md5($"{method}:{url}");
        return $"Digest username=\"{credentials.UserName}\", realm=\"{realm}\", nonce=\"{nonce}\", uri=\"{url}\", response=\"{Md5($"{ha1}:{nonce}:{ha2}")}\"";
    }

    private async Task<Response> ReadResponseAsync(CancellationToken token, char? first)
    {
        var text = new StringBuilder();
        if (first != null) text.Append(first.Value);
        var one = new byte[1];
        while (!text.ToString().EndsWith("\r\n\r\n"))
        {
            if (!await ReadWithTimeoutAsync(one, token))
                throw new RtspClientException("Connection closed by the server.");
            text.Append((char)one[0]);
        }
        var lines = text.ToString().Split("\r\n", StringSplitOptions.RemoveEmptyEntries);
        var status = lines[0].Split(' ');
        if (status.Length < 2 || !status[0].StartsWith("RTSP/") || !int.TryParse(status[1], out var code))
            throw new RtspClientException("Malformed RTSP response: " + lines[0]);
        var headers = new Dictionary<string, string>();
        foreach (var line in lines.Skip(1))
        {
            var colon = line.IndexOf(':');
            if (colon > 0) headers.TryAdd(line[..colon].Trim().ToLowerInvariant(), line[(colon + 1)..].Trim());
        }
        var body = "";
        if (headers.TryGetValue("content-length", out var length) && int.Parse(length) > 0)
        {
            var bytes = new byte[int.Parse(length)];
            if (!await ReadWithTimeoutAsync(bytes, token))
                throw new RtspClientException("Connection closed by the server.");
            body = Encoding.UTF8.GetString(bytes);
        }
        return new Response(code, headers, body);
    }

    private void CloseConnection()
    {
        _stream?.Dispose();
        _tcp?.Dispose();
        _stream = null;
        _tcp = null;
        _parsers.Clear();
        _session = null;
        _authHeader = null;
    }

    public void Dispose()
    {
        if (_disposed) return;
        _disposed = true;
        CloseConnection();
    }
}
