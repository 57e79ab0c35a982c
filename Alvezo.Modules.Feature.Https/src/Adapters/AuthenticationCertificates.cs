/*
 * Keeps four in-memory lists of certificates, each entry paired with its config, and serves them
 * to the HTTPS code by kind. Every list is created on first access through Lazy and is read or
 * changed only inside lock (this), so adds and reads from several threads do not interleave. The
 * three single-purpose Add methods wrap the certificate in a fresh default
 * HttpsCertificateConfigBase. AddCertificate(CertType, ...) instead stores a caller-built pair in
 * whichever list GetList picks. The three certificate properties return a new list built under the
 * lock, whereas GetCertificates returns the stored list object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.Configs;
using Alvezo.Modules.Feature.Https.Ports;
using Microsoft.Extensions.Logging;

namespace Alvezo.Modules.Feature.Https.Adapters;

//implement auth cert list
public class AuthenticationCertificates : IClientAuthenticationCertificates, IHttpClientToServerAuthenticationCertificates, ICertificateList
{
    public AuthenticationCertificates(ILogger<AuthenticationCertificates> logger)
    {
        _logger = logger;
    }
    private readonly ILogger<AuthenticationCertificates> _logger;

    /// <summary>
    /// Authentication list, filled by AddCertificate(cert) and read through ClientCertificates.
    /// </summary>
    private readonly Lazy<List<CertAndConfig>> _certificates = new ();
    
    /// <summary>
    /// AuthClientSendToServer list, behind HttpClientCertificates.
    /// </summary>
    private readonly Lazy<List<CertAndConfig>> _httpClientCertificates = new ();
    
    /// <summary>
    /// ValidateServerSsl list, behind HttpClientValidServerSslCertificates.
    /// </summary>
    private readonly Lazy<List<CertAndConfig>> _httpClientValidServerSslCertificates = new();
    
    /// <summary>
    /// Ssl list; only the CertType overload of AddCertificate fills it.
    /// </summary>
    private readonly Lazy<List<CertAndConfig>> _serverSslCertificate = new();
    
    
    /// <summary>
    /// There is no duplicate check, so adding the same certificate twice stores two entries.
    /// Logging runs after the lock is released and is skipped when no logger was injected.
    /// </summary>
    public void AddCertificate(X509Certificate2 cert)
    {
        lock (this)
        {
            _certificates.Value.Add(new CertAndConfig(cert, new HttpsCertificateConfigBase()));
        }
        _logger?.LogDebug("Adding client authentication certificate to internal cache: {subject} {thumbprint}", cert.Subject, cert.Thumbprint);
    }
    
    public void AddHttpClientCertificate(X509Certificate2 cert)
    {
        lock (this)
        {
            _httpClientCertificates.Value.Add(new CertAndConfig(cert, new HttpsCertificateConfigBase()));
        }
        _logger?.LogDebug("Adding http client authentication certificate to internal cache: {subject} {thumbprint}", cert.Subject, cert.Thumbprint);
    }
    
    public void AddHttpClientValidServerSslCertificate(X509Certificate2 cert)
    {
        lock (this)
        {
            _httpClientValidServerSslCertificates.Value.Add(new CertAndConfig(cert, new HttpsCertificateConfigBase()));
        }
        _logger?.LogDebug("Adding http client check server ssl certificate to internal cache: {subject} {thumbprint}", cert.Subject, cert.Thumbprint);
    }

    /// <summary>
    /// An unknown certificateType throws from GetList before anything is added; this overload
    /// writes no log.
    /// </summary>
    public void AddCertificate(Enumerations.CertType certificateType, CertAndConfig certAndConfig)
    {
        lock (this)
        {
            var valueList = GetList(certificateType);
            valueList.Add(certAndConfig);
        }
    }

    public IEnumerable<CertAndConfig> GetCertificates(Enumerations.CertType certificateType)
    {
        lock (this)
        {
            return GetList(certificateType);
        }
    }

    /// <summary>
    /// Callers hold the lock while calling this. Any value outside the four named members, such as
    /// a cast integer, throws.
    /// </summary>
    private List<CertAndConfig> GetList(Enumerations.CertType certificateType)
    {
        return certificateType switch
        {
            Enumerations.CertType.Ssl => _serverSslCertificate.Value,
            Enumerations.CertType.ValidateServerSsl => _httpClientValidServerSslCertificates.Value,
            Enumerations.CertType.AuthClientSendToServer => _httpClientCertificates.Value,
            Enumerations.CertType.Authentication => _certificates.Value,
            _ => throw new ArgumentOutOfRangeException("CertificateType not valid")
        };
    }

    public IEnumerable<X509Certificate2> ClientCertificates
    {
        get
        {
            lock (this)
            {
                // ToList copies under the lock, so the caller can enumerate after the lock is
                // released while other threads keep adding.
                return _certificates.Value.Select(s => s.Certificate).ToList();
            }
        }
    }

    public IEnumerable<X509Certificate2> HttpClientCertificates
    {
        get
        {
            lock (this)
            {
                return _httpClientCertificates.Value.Select(s => s.Certificate).ToList();
            }
        }
    }
    
    public IEnumerable<X509Certificate2> HttpClientValidServerSslCertificates
    {
        get
        {
            lock (this)
            {
                return _httpClientValidServerSslCertificates.Value.Select(s => s.Certificate).ToList();
            }
        }
    }

}
