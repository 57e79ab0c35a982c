using Microsoft.Extensions.Logging;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Alvezo.GHub.Sdk.Handlers;

/// <summary>
/// Provides SSL certificate validation for HttpClient with self-signed certificate support
/// </summary>
public class SslCertificateValidationHandler
{
    private readonly bool _allowSelfSigned;
    private readonly ILogger<SslCertificateValidationHandler>? _logger;

    /// <summary>
    /// Creates a new SSL certificate validation handler
    /// </summary>
    /// <param name="allowSelfSigned">Whether to allow self-signed certificates</param>
    /// <param name="logger">Optional logger instance</param>
    public SslCertificateValidationHandler(bool allowSelfSigned, ILogger<SslCertificateValidationHandler>? logger = null)
    {
        _allowSelfSigned = allowSelfSigned;
        _logger = logger;
    }

    /// <summary>
    /// SSL certificate validation callback
    /// </summary>
    /// <param name="sender">The sender of the validation</param>
    /// <param name="cert">The certificate being validated</param>
    /// <param name="chain">The certificate chain</param>
    /// <param name="errors">Validation errors</param>
    /// <returns>True if certificate validation passes</returns>
    public bool ValidateRemoteCertificate(object sender, X509Certificate? cert, X509Chain? chain, SslPolicyErrors errors)
    {
        // If no errors, certificate is valid
        if (errors == SslPolicyErrors.None)
        {
            _logger?.LogDebug("SSL certificate is valid (no errors)");
            return true;
        }

        // If we don't have a certificate chain, reject
        if (chain == null)
        {
            _logger?.LogWarning("SSL certificate chain is null, rejecting certificate");
            return false;
        }

        // If self-signed certificates are allowed, check for specific conditions
        if (_allowSelfSigned)
        {
            // Check if the only chain error is an untrusted root (self-signed certificate)
            var onlyUntrustedRoot = chain.ChainStatus.Length > 0 &&
                chain.ChainStatus.All(s => s.Status == X509ChainStatusFlags.UntrustedRoot);

            // Only this path accepts a certificate that has errors.
            if (onlyUntrustedRoot)
            {
                // For self-signed certificates with allowSelfSigned=true, accept the certificate
                // The untrusted root is expected for self-signed certificates
                _logger?.LogDebug("SSL certificate has untrusted root but self-signed certificates are allowed");
                return true;
            }
        }

        // For all other cases, reject invalid certificates
        _logger?.LogWarning("SSL certificate validation failed with errors: {Errors}. AllowSelfSigned: {AllowSelfSigned}",
            errors, _allowSelfSigned);
        return false;
    }

    /// <summary>
    /// Gets the certificate validation callback delegate
    /// </summary>
    /// <returns>RemoteCertificateValidationCallback delegate</returns>
    public RemoteCertificateValidationCallback GetValidationCallback()
    {
        return ValidateRemoteCertificate;
    }

    /// <summary>
    /// Creates a SocketsHttpHandler with SSL certificate validation configured
    /// </summary>
    /// <param name="pooledConnectionLifetime">Connection lifetime setting</param>
    /// <param name="pooledConnectionIdleTimeout">Connection idle timeout setting</param>
    /// <returns>Configured SocketsHttpHandler</returns>
    public SocketsHttpHandler CreateSocketsHttpHandler(
        TimeSpan? pooledConnectionLifetime = null,
        TimeSpan? pooledConnectionIdleTimeout = null)
    {
        // Defaults are 10 minutes of connection lifetime and 5 minutes of idle timeout. The
        // callback is bound to this instance, so its allowSelfSigned setting applies to every
        // connection the handler opens.
        var handler = new SocketsHttpHandler
        {
            PooledConnectionLifetime = pooledConnectionLifetime ?? TimeSpan.FromMinutes(10),
            PooledConnectionIdleTimeout = pooledConnectionIdleTimeout ?? TimeSpan.FromMinutes(5),
            SslOptions = new SslClientAuthenticationOptions
            {
                RemoteCertificateValidationCallback = ValidateRemoteCertificate
            }
        };

        return handler;
    }
}
