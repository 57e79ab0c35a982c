// Stands in for a camera (a device): ONVIF SOAP services, the Hanwha CGIs, a snapshot JPEG (HTTP with Digest
// authentication) and an RTSP stream (H.264 clip + ONVIF metadata XML). Records the requests it gets.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Logging;

namespace CameraStandIn;

public class Camera : IAsyncDisposable
{
    private WebApplication? _web;
    private RtspServer? _rtsp;
    private readonly Soap _soap;

    public Camera(string user = "admin", string password = "admin")
    {
        User = user;
        Password = password;
        _soap = new Soap(this);
    }

    public string User { get; }
    public string Password { get; }
    public int HttpPort { get; private set; }
    public int RtspPort => _rtsp?.Port ?? 0;
    public string HttpBase => $"http://127.0.0.1:{HttpPort}";

    /// <summary>Every SOAP operation ("Namespace#Operation body") and CGI call ("GET path?query") received.</summary>
    public ConcurrentQueue<string> Requests { get; } = new();

    /// <summary>Current state of the digital input DigitalInput_1; changes go to the pull points.</summary>
    public bool InputState { get; private set; }

    public void RaiseDigitalInput(bool state)
    {
        InputState = state;
        _soap.QueueInputEvent(state);
    }

    public async Task StartAsync(int httpPort = 0, int rtspPort = 0)
    {
        _rtsp = new RtspServer(this, rtspPort);
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, httpPort));
        _web = builder.Build();
        _web.Run(HandleAsync);
        await _web.StartAsync();
        HttpPort = new Uri(_web.Urls.First()).Port;
    }

    private async Task HandleAsync(HttpContext context)
    {
        var request = context.Request;
        if (request.Path == "/standin/input")
        {
            RaiseDigitalInput(request.Query["state"] == "true");
            await context.Response.WriteAsync("ok");
            return;
        }
        if (request.Path == "/standin/requests")
        {
            await context.Response.WriteAsync(string.Join("\n", Requests));
            return;
        }
        if (!Authorized(request.Headers.Authorization.ToString(), request.Method))
        {
            context.Response.StatusCode = 401;
            context.Response.Headers.WWWAuthenticate =
                $"Digest realm=\"CameraStandIn\", qop=\"auth\", nonce=\"{Convert.ToHexString(RandomNumberGenerator.GetBytes(8))}\", algorithm=MD5";
            return;
        }
        var path = request.Path.Value ?? "";
        if (path.EndsWith(".cgi"))
        {
            Requests.Enqueue($"{request.Method} {path}{request.QueryString}");
            await context.Response.WriteAsync(Cgi(path, request.Query));
        }
        else if (path == "/snapshot.jpg")
        {
            context.Response.ContentType = "image/jpeg";
            await context.Response.Body.WriteAsync(Media.Snapshot());
        }
        else if (path.StartsWith("/onvif/"))
        {
            var body = await new StreamReader(request.Body).ReadToEndAsync();
            var (status, answer) = await _soap.HandleAsync(path, body, context.RequestAborted);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/soap+xml; charset=utf-8";
            await context.Response.WriteAsync(answer);
        }
        else
            context.Response.StatusCode = 404;
    }

    private static string Cgi(string path, IQueryCollection query) => path switch
    {
        "/init-cgi/pw_init.cgi" => "MaxChannel=2\r\n",
        "/stw-cgi/ptzconfig.cgi" when query["Channel"] == "1" => "Channel.1.Preset=1\r\n",
        "/stw-cgi/ptzconfig.cgi" => "NG\r\nError Code : 604\r\nError Details : Not supported on this channel\r\n",
        _ => "OK\r\n"
    };

    /// <summary>Checks Basic or Digest (MD5, qop auth or none) credentials.</summary>
    public bool Authorized(string header, string method)
    {
        if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            return Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])) == $"{User}:{Password}";
        if (!header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase))
            return false;
        var f = Regex.Matches(header, "(\\w+)=(?:\"([^\"]*)\"|([^,\\s]*))")
            .ToDictionary(m => m.Groups[1].Value.ToLowerInvariant(), m => m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
        static string Md5(string s) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
        if (f.GetValueOrDefault("username") != User) return false;
        var ha1 = Md5($"{User}:{f.GetValueOrDefault("realm")}:{Password}");
        var ha2 = Md5($"{method}:{f.GetValueOrDefault("uri")}");
        var expected = f.ContainsKey("qop")
            ? Md5($"{ha1}:{f.GetValueOrDefault("nonce")}:{f.GetValueOrDefault("nc")}:{f.GetValueOrDefault("cnonce")}:{f["qop"]}:{ha2}")
            : Md5($"{ha1}:{f.GetValueOrDefault("nonce")}:{ha2}");
        return f.GetValueOrDefault("response") == expected;
    }

    public async ValueTask DisposeAsync()
    {
        _rtsp?.Dispose();
        if (_web != null) await _web.DisposeAsync();
    }
}
