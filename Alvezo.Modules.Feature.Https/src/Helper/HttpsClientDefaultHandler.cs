using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.Ports;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace Alvezo.Modules.Feature.Https.Helper;

/// <summary>
/// Handler for HttpClients to set authentication on connections.
/// </summary>
public class HttpsClientDefaultHandler
{
    /// <summary>
    /// Creates the server certificate validation callback from the https default config.
    /// </summary>
    /// <param name="check">The https default config check.</param>
    /// <param name="logger">The logger (from Module, used by Repository).</param>
    /// <param name="certHandler">The certification handler.</param>
    /// <param name="certsForAuthentication"></param>
    /// <returns>The server certificate validation callback.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static Func<HttpRequestMessage, X509Certificate2?, X509Chain, SslPolicyErrors, bool> GenerateServerCertificateValidationCallback(IOptions<HttpsDefaultConfig> check, ILogger<FeatureHttps> logger, IHttpClientToServerAuthenticationCertificates certHandler, IEnumerable<X509Certificate2>? certsForAuthentication = null)
    {
        // Reading Value may already bind the configuration, so a missing section surfaces here
        // rather than in the callback.
        if ((check == null) || (check.Value == null))
        {
            // Seeking for "HttpsDefaultConfig" configuration
            throw new ArgumentNullException("HttpsDefaultConfig not available");
        }

        // Only ForceUsage turns validation on. Any other setting leads to a handler that accepts
        // every server certificate.
        var useValidation = (check?.Value?.UseValidateCorrectServerSslCert == UseValidateCorrectServerSslCert.ForceUsage);
        var certsForValidation = certHandler.HttpClientValidServerSslCertificates;

        return GenerateServerCertificateValidationCallback(logger, useValidation, certsForValidation);
    }

    /// <summary>
    /// Create a HttpClientHandler with ssl server cert validation handler.
    /// </summary>
    /// <param name="check">The https default config check.</param>
    /// <param name="logger">The logger (from Module, used by Repository).</param>
    /// <param name="certHandler">THe certHandler.</param>
    /// <param name="certsForAuthentication">The certificates for client authentication.</param>
    /// <returns>A default created and setup HttpClientHandler.</returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static HttpClientHandler Create(IOptions<HttpsDefaultConfig> check, ILogger<FeatureHttps> logger, IHttpClientToServerAuthenticationCertificates certHandler, IEnumerable<X509Certificate2>? certsForAuthentication = null)
    {
        if ((check == null) || (check.Value == null))
        {
            // Seeking for "HttpsDefaultConfig" configuration
            throw new ArgumentNullException("HttpsDefaultConfig not available");
        }

        var useValidation = (check?.Value?.UseValidateCorrectServerSslCert == UseValidateCorrectServerSslCert.ForceUsage);

        var certsForValidation = certHandler.HttpClientValidServerSslCertificates;

        return Create(logger, useValidation, certsForValidation, certsForAuthentication);
    }

    /// <summary>
    /// Create a HttpClientHandler with server certificate validation and client certificates.
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="useValidation"></param>
    /// <param name="certsForValidation"></param>
    /// <param name="certsForAuthentication"></param>
    /// <returns></returns>
    public static HttpClientHandler Create(ILogger logger, bool useValidation, IEnumerable<X509Certificate2> certsForValidation, IEnumerable<X509Certificate2>? certsForAuthentication = null)
    {
        var handler = new HttpClientHandler();

        // SSL Server-Client Server-Certificate Validation
        if (useValidation)
        {
            // useValidation is always true in this branch, so the callback's own disable check
            // never fires here.
            handler.ServerCertificateCustomValidationCallback = GenerateServerCertificateValidationCallback(logger, useValidation, certsForValidation);
        }
        else
        {
            // Accept all
            handler.ServerCertificateCustomValidationCallback = (message, cert, chain, sslPolicyErrors) =>
            {
                logger.LogTrace("SSL certificate validation is disabled - accepting any certificate (including self-signed)");
                return true;
            };
        }

        // SSL Client-Server Authentication
        if (certsForAuthentication != null)
        {
            // Manual must be set before ClientCertificates is touched, otherwise HttpClientHandler
            // throws InvalidOperationException. A non-null but empty sequence still switches to
            // Manual and sends no certificate.
            handler.ClientCertificateOptions = ClientCertificateOption.Manual;
            // ToArray takes a snapshot, so later changes to the source sequence do not reach this
            // handler.
            handler.ClientCertificates.AddRange(certsForAuthentication.ToArray());
        }

        return handler;
    }

    /// <summary>
    /// Return the callback validating the server certificate against the configured certificates.
    /// </summary>
    /// <param name="logger"></param>
    /// <param name="useValidation"></param>
    /// <param name="certsForValidation"></param>
    /// <returns></returns>
    public static Func<HttpRequestMessage, X509Certificate2?, X509Chain, SslPolicyErrors, bool> GenerateServerCertificateValidationCallback(ILogger logger, bool useValidation, IEnumerable<X509Certificate2> certsForValidation)
    {
        // Parameterized version
        return (message, cert, chain, sslPolicyErrors) =>
        {
            // This branch only matters for direct callers that pass false; Create installs its own
            // accept-all callback instead.
            if (!useValidation)
            {
                logger.LogTrace("SSL certificate validation is disabled - accepting any certificate (including self-signed)");
                return true;
            }
            logger.LogTrace("Https server certificate validation is enabled - validating against configured certificates");
            // Validation is enabled from here on. An empty or null list rejects every server
            // before any thumbprint is compared. The list is enumerated again on every handshake.
            // Acceptance depends only on a case-insensitive thumbprint match; chain and
            // sslPolicyErrors are never consulted.
            if ((certsForValidation == null) || (!certsForValidation.Any()))
            {
                logger.LogError("SSL validation is enabled but no certificates are configured for validation. Rejecting connection.");
                return false;
            }
            else if (certsForValidation.Any(c => c.Thumbprint.Equals(cert?.Thumbprint, StringComparison.OrdinalIgnoreCase)))
            {
                logger.LogTrace("Checking valid server ssl certificate succeeded");
                return true;
            }
            else
            {
                // A null incoming certificate fails the thumbprint match and ends up here, where
                // it serializes as "null".
                var certAsText = JsonSerializer.Serialize(cert);
                logger.LogTrace("Checking valid server ssl certificate failed - incoming cert: " + certAsText);
                return false;
            }
        };
    }
}
