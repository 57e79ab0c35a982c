/*
 * Builds RSA certificates, either self-signed through Create or signed by a supplied root through
 * CreateFrom, and returns each after PFX conversion. Both entry points create a key and pass it
 * with the config to CreateRequestAndExtensions. That method sets the distinguished name, key
 * usage, enhanced key usage, basic constraints and the subject alternative names gathered by
 * AddDnsAndIP. Each entry point then adds its own key identifier extension, takes validity times
 * from an ICertificateTimeBuilder, and finishes through AssignNameAndConvertToPfx.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper;
using static Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate.CertificateHelper.CertificateRequestBuilder;
using Alvezo.Modules.Feature.Https.Helper;
using Microsoft.Extensions.Logging;
using System.Text;

namespace Alvezo.Modules.Feature.Https.HttpsCommand.CreateCertificate;

public class CertificateBuilder
{
    /// <summary>
    /// Shared by both entry points, so an extension added here appears on self-signed and
    /// root-signed certificates alike. Every extension here is added as non-critical.
    /// </summary>
    private static CertificateRequest CreateRequestAndExtensions(CertConfig config, CertificateBuilderDefault defaultSettings, X509KeyUsageFlags usageFlags, RSA rsa, ILogger? logger)
    {
        var dName = CertHelper.CreateDistinguishedName(config.CertInfo);
        var certInfo = config.CertInfo;
        var sanBuilder = AddDnsAndIP(defaultSettings, certInfo, logger);
        var oidCollection = CertificateRequestBuilder.BuildOidCollection(config.CertProps.CertificateType);
        // Signs with SHA-256 and PKCS#1 v1.5 padding, using the caller's key, which the caller
        // also disposes.
        var request = new CertificateRequest(dName, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // Both callers already pass KeyCertSign and DigitalSignature, so for a root signing
        // certificate CrlSign is the only flag this block actually adds.
        if (config.CertProps.CertificateType == CertificateTypes.RootSigningCertificate)
        {
            usageFlags |= X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.DigitalSignature;
            usageFlags |= X509KeyUsageFlags.CrlSign;
        }

        request.CertificateExtensions.Add(new X509KeyUsageExtension(usageFlags, false));
        request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(oidCollection, false));
        if (config.CertProps.CertificateType == CertificateTypes.RootSigningCertificate)
        {
            // allow child certificate generation, allow sign certificate revocation lists (CRL)
            // see https://stackoverflow.com/a/66775620
            // see https://superuser.com/q/738612/980781
            // see https://stackoverflow.com/a/18240930
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, false));
        }
        else
        {
            // Non-root types are marked as not being a CA. The path length 0 is ignored here, as
            // in the root branch, because the path length flag is false.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
        }

        request.CertificateExtensions.Add(sanBuilder.Build());
        return request;
    }

    public static X509Certificate2 CreateFrom(X509Certificate2 rootCertificate,
        CertConfig config, string passwordOutputFile, CertificateBuilderDefault defaultSettings,
        ICertificateTimeBuilder timeBuilder = null, ILogger? logger=null)
    {
        try
        {
            // The key is disposed at method exit, which is after CopyWithPrivateKey and the PFX
            // conversion below have used it.
            using var rsa = RSA.Create(config.CertInfo.DefaultKeyLengthInBits);
            var usageFlags = X509KeyUsageFlags.KeyCertSign |  X509KeyUsageFlags.DigitalSignature;
                
            // Only this path checks the name. A blank name is logged with the serialized CertInfo
            // and rejected before any request is built.
            if (string.IsNullOrWhiteSpace(config.CertInfo.CertificateName))
            {
                logger?.LogError("Certificate name not specified cert = {error}", JsonSerializer.Serialize(config.CertInfo));
                throw new ArgumentException("Certificate name not specified cert = " + 
                                            JsonSerializer.Serialize(config.CertInfo));
            }
            
            var request = CreateRequestAndExtensions(config, defaultSettings, usageFlags, rsa, logger);
            // Added only here, built from the issuing root certificate; the self-signed path adds
            // a subject key identifier instead.
            request.CertificateExtensions.Add(new CertificateHelper.X509AuthorityKeyIdentifierExtension(rootCertificate, false));

            // The serial number is the ASCII bytes of a fresh GUID string followed by the local
            // time string, so every call produces a different value.
            var crtSerialNumber = Encoding.ASCII.GetBytes(Guid.NewGuid().ToString() + DateTime.Now.ToString());
            
            timeBuilder ??= new CertificateTimeBuilder();
            var expirationDays = CertificateBuildHelper.GetExpirationDays(config.CertInfo);
            var (now, later) = timeBuilder.GetCertificateTimes(expirationDays);
            var hours = 2;
            
            // With the default time builder and 365 days, later is UTC now plus 365 days and 2
            // hours. If the root expires in 100 days, later is past it, so the end is cut to 2
            // hours before the root's NotAfter. This keeps the child inside the issuer's validity,
            // which request.Create requires.
            var differenceToMaximizeCertificateLifetime = later.ToUniversalTime() < rootCertificate.NotAfter.ToUniversalTime()
                ? later
                : rootCertificate.NotAfter.ToUniversalTime().AddHours(-hours);
            
            // The default builder's start is UTC now minus 2 hours, so adding the 2 hours back
            // makes the child start at about the current UTC time.
            var certificateToSign = request.Create(
                rootCertificate,
                now.ToUniversalTime().AddHours(hours),
                differenceToMaximizeCertificateLifetime.ToUniversalTime(),
                crtSerialNumber);

            var childCert = certificateToSign.CopyWithPrivateKey(rsa);
            
            return AssignNameAndConvertToPfx(config.CertInfo.CertificateName, passwordOutputFile, childCert);
        }
        catch (Exception e)
        {
            // Logs the whole serialized config, then rethrows with throw; so the caller gets the
            // original exception and stack trace.
            var json = JsonSerializer.Serialize(config);
            logger?.LogError("Failed to create certificate from: {json} - exception: {e.Message} ", json, e.Message);
            throw;
        }
    }

    private static X509Certificate2 AssignNameAndConvertToPfx(string certificateName, string passwordOutputFile, X509Certificate2 childCert)
    {
        // Only Windows keeps a friendly name; setting it elsewhere throws PlatformNotSupportedException.
        if (OperatingSystem.IsWindows()) childCert.FriendlyName = certificateName;

        var childCertConverted = CertificateConverter.ConvertCertificateToPfx(childCert, passwordOutputFile);
        return childCertConverted;
    }

    /// <summary>
    /// A null password goes straight to the PFX conversion. The default settings add the loopback
    /// and localhost SAN entries.
    /// </summary>
    public static X509Certificate2 Create(CertConfig config, string? password,
        CertificateBuilderDefault defaultSettings = CertificateBuilderDefault.UseDefaultDnsAndIp,
        ICertificateTimeBuilder? timeBuilder = null,
        ILogger? logger = null
        )
    {
        timeBuilder ??= new CertificateTimeBuilder();
        var rsa = RSA.Create(config.CertInfo.DefaultKeyLengthInBits);
        try
        {
            var usageFlags = X509KeyUsageFlags.KeyCertSign |  X509KeyUsageFlags.DigitalSignature;
            var request = CreateRequestAndExtensions(config, defaultSettings, usageFlags, rsa, logger);

            // The subject key identifier comes from the request's own public key.
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
            var expirationDays = CertificateBuildHelper.GetExpirationDays(config.CertInfo);

            var (notBefore, notAfter) = timeBuilder.GetCertificateTimes(expirationDays);

            var certificate = request.CreateSelfSigned(notBefore, notAfter);
            if (certificate == null) throw new InvalidOperationException("Created self signed certificate is null");
            return AssignNameAndConvertToPfx(config.CertInfo.CertificateName, password, certificate);
        }
        finally
        {
            rsa?.Dispose();
        }
    }

    /// <summary>
    /// Configured IPs and DNS names are added first, through CertificateBuildHelper, which lets
    /// exceptions propagate. The defaults go through SanBuilderHelper, which logs and skips a
    /// rejected entry, so a bad machine name does not abort the certificate.
    /// </summary>
    private static SubjectAlternativeNameBuilder AddDnsAndIP(CertificateBuilderDefault defaultSettings,
        SslCertificateCreateConfig certInfo, ILogger logger)
    {
        var sanBuilder = new SubjectAlternativeNameBuilder();
        CertificateBuildHelper.AddIpAddresses(certInfo, sanBuilder);
        CertificateBuildHelper.AddDnsNames(certInfo, sanBuilder);
        if (defaultSettings == CertificateBuilderDefault.UseDefaultDnsAndIp)
        {
            SanBuilderHelper.AddIpAddress(sanBuilder, System.Net.IPAddress.Loopback, logger);
            SanBuilderHelper.AddIpAddress(sanBuilder, System.Net.IPAddress.IPv6Loopback, logger);
            SanBuilderHelper.AddDnsName(sanBuilder, "localhost", logger);
            // For a machine named BUILD01, this adds BUILD01.localhost here and BUILD01 on the
            // next line.
            SanBuilderHelper.AddDnsName(sanBuilder, Environment.MachineName + ".localhost", logger);
            SanBuilderHelper.AddDnsName(sanBuilder, Environment.MachineName ?? "", logger);
        }

        return sanBuilder;
    }
}
