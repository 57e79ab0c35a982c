/*
 * Registers Kestrel endpoints for a given address and port, either plain or with TLS where the
 * certificate is picked at each handshake. On the HTTPS path, HTTP/2 keep-alive timing from the
 * server keep-alive config is copied onto the server limits before the endpoint is added.
 * Connection logging can also be switched on there. Both paths accept HTTP/1.1 and HTTP/2.
 */
using Alvezo.Modules.Feature.Https.Configs;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https.Helper;

internal class DynamicCertificateListener
{
    private readonly IDynamicCertificateLoader _dynCertLoader;
    private readonly KeepAliveServerConfig _keepAliveSettings;
    private readonly ILogger<DynamicCertificateListener> _logger;

    public DynamicCertificateListener(IDynamicCertificateLoader dynCertLoader, KeepAliveServerConfig keepAliveSettings,
        ILogger<DynamicCertificateListener> logger)
    {
        _dynCertLoader = dynCertLoader;
        _keepAliveSettings = keepAliveSettings;
        _logger = logger;
    }

    public void StartListeningHttps(KestrelConfiguration.HttpsListenParams p)
    {
        _logger.LogTrace("Core: start listening {port} {address}", p.Port,  p.Address);

        // These limits belong to the whole KestrelServerOptions, so they also affect other
        // endpoints on it; when disabled, Kestrel's existing values stay.
        if (_keepAliveSettings.EnableKeepAlive)
        {
            // With the defaults, a ping is sent after 1 minute of inactivity, and the connection
            // is closed if no reply arrives within 30 seconds.
            p.KestrelServerOptions.Limits.Http2.KeepAlivePingDelay = _keepAliveSettings.ServerKeepAliveTime;
            p.KestrelServerOptions.Limits.Http2.KeepAlivePingTimeout = _keepAliveSettings.ServerKeepAliveInterval;
        }

        p.KestrelServerOptions.Listen(p.Address, p.Port, o =>
        {
            o.Protocols = HttpProtocols.Http1AndHttp2;
            o.UseHttps(listenOptions =>
            {
                // Runs at each TLS handshake, so a new certificate from the loader takes effect
                // without a restart; a null result falls back to the fixed certificate in the
                // params.
                listenOptions.ServerCertificateSelector = (context, name) =>
                    _dynCertLoader.GetDynamicListCertificate() ?? p.Certificate; // fallback is the old logic

                _logger.LogTrace("Core: start listening - use https {port} {address} {keepAliveEnabled} {keepAliveTime} {keepAliveInterval} {connectionLogging}", 
                    p.Port, p.Address, _keepAliveSettings.EnableKeepAlive, _keepAliveSettings.ServerKeepAliveTime, _keepAliveSettings.ServerKeepAliveInterval, _keepAliveSettings.ServerEnableConnectionLogging);

                // Needs both flags; connection logging is added to the endpoint inside the HTTPS
                // callback.
                if (_keepAliveSettings.EnableKeepAlive && _keepAliveSettings.ServerEnableConnectionLogging)
                {
                    o.UseConnectionLogging();
                }
                _logger.LogTrace("Core: start listening - use https {port} {address} {clientCertMode} {checkCertificateRevocation} {ClientCertificateValidation}", 
                    p.Port, p.Address, listenOptions.ClientCertificateMode, listenOptions.CheckCertificateRevocation, listenOptions.ClientCertificateValidation);
            });
        });
    }

    /// <summary>
    /// Plain endpoint; the keep-alive settings are not applied on this path.
    /// </summary>
    public void StartListeningWithoutHttps(KestrelConfiguration.HttpsListenParams p)
    {
        _logger.LogTrace("Core: start listening without https {port} {address}", p.Port,  p.Address);

        p.KestrelServerOptions.Listen(p.Address, p.Port, o =>
        {
            o.Protocols = HttpProtocols.Http1AndHttp2;
        });
    }
}
