/*
 * Decides whether a client certificate presented at login is accepted, using the stored client
 * certificates from IClientAuthenticationCertificates and the options in
 * HttpsCertificateAuthenticationConfig. A certificate whose thumbprint matches a stored one only
 * has to pass the option-driven checks on type, key usage and validity period. Any other
 * certificate must pass the same checks and then build a chain that includes one of the stored
 * certificates, which act as roots. The chain and flag helpers are static and can be called
 * without an instance.
 */
using System.Security.Cryptography.X509Certificates;
using Alvezo.Modules.Feature.Https.Configs;
using Microsoft.AspNetCore.Authentication.Certificate;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Linq;

namespace Alvezo.Modules.Feature.Https.Adapters;

public class ValidateAuthenticationCertificate : Ports.IValidateAuthenticationCertificate
{
    public ValidateAuthenticationCertificate(Ports.IClientAuthenticationCertificates storeCertList, ILogger<ValidateAuthenticationCertificate> logger, IOptions<HttpsCertificateAuthenticationConfig> authOptions)
    {
        _storeCertList = storeCertList;
        // A missing options object or value falls back to a default config instead of failing
        // construction.
        _authOptions = authOptions?.Value ?? new HttpsCertificateAuthenticationConfig();
        _logger = logger;
    }

    private readonly Ports.IClientAuthenticationCertificates _storeCertList;

    private readonly HttpsCertificateAuthenticationConfig _authOptions; 
    
    private readonly ILogger<ValidateAuthenticationCertificate> _logger;
    
    
    /// <summary>
    /// An exact thumbprint match skips chain building. No match, or an empty store, takes the chain
    /// path, which then finds no root to try and returns false.
    /// </summary>
    public bool IsValidForLogin(X509Certificate2 certificate)
    {
        var list = _storeCertList.ClientCertificates;
        foreach (var listItem in list)
        {
            if (listItem.Thumbprint == certificate.Thumbprint)
            {
                return ValidateCertificateBasedOnAuthSettings(certificate, Validate.SingleOnly);
            }
        }

        return ValidateCertificateBasedOnAuthSettings(certificate, Validate.WithChain);
    }

    private bool ValidateCertificateBasedOnAuthSettings(X509Certificate2 certificate, Validate mode)
    {
        if (certificate is null)
            return false;
                    
        // The checks run in this order and the first failure returns false; the usage and validity
        // checks run only when their options are on.
        if(!CheckAllowedCertificateType(certificate, _authOptions.AllowedCertificateTypes)) 
            return false;
                    
        if(_authOptions.ValidateCertificateUse && !ValidateCertificateUse(certificate)) 
            return false;
                    
        if(_authOptions.ValidateValidityPeriod && !ValidateValidityPeriod(certificate)) 
            return false;

        if (mode == Validate.SingleOnly)
            return true;
        
        // Each stored certificate is tried as root in turn, and the first chain that verifies
        // accepts the certificate.
        var verificationFlags = BuildVerificationFlags(_authOptions);
        var storedCertificates = _storeCertList.ClientCertificates;
        foreach (var authCert in storedCertificates)
        {
            if(VerifyCertificateChain(authCert, certificate, _authOptions.X509RevocationMode, _authOptions.X509RevocationFlag, verificationFlags))
                return true;
        }
        return false;
    }

    private bool ValidateCertificateUse(X509Certificate2 certificate)
    {
        // Requires the client-authentication OID from the helper's constants to be present on the
        // certificate.
        var valid = Helper.CerValidationHelper.CheckIfCertSupportsOid(certificate, 
            HttpsCommand.CreateCertificate.CertificateHelper.OidConstants.ClientAuthentication);
        if(!valid)
            ErrorFalse("Incomming client certificate is no valid client authentication certificate = missing oid", certificate);

        return valid;
    }
    
    public bool ValidateValidityPeriod(X509Certificate2 certificate)
    {
        // Uses the local clock; the overload below takes the time explicitly.
        var now = DateTime.Now;
        return ValidateValidityPeriod(certificate, now);
    }
    
    /// <summary>
    /// Allows two hours of clock difference at both ends. Example: with NotBefore 10:00, a current
    /// time of 07:59 is rejected but 08:00 is accepted; with NotAfter 18:00, 20:00 is accepted and
    /// 20:01 is rejected.
    /// </summary>
    public bool ValidateValidityPeriod(X509Certificate2 certificate, DateTime current)
    {
        var before= certificate.NotBefore;
        var after = certificate.NotAfter;
        
        var offsetLeft = 2;
        var offsetRight = 2;
        if (current < before.AddHours(-offsetLeft)) 
            return ErrorFalse($"Certificate start time: {before} < current: {current}", certificate);
        
        if (current > after.AddHours(offsetRight)) 
            return ErrorFalse($"Certificate end time: {after} > current: {current}", certificate);

        return true;
    }


    /// <summary>
    /// Uses DateTime.TryParse with the current culture. On failure it logs and throws
    /// InvalidOperationException rather than returning a default.
    /// </summary>
    public DateTime ParseCertificateDateTime(string dateTime)
    {
        var success = DateTime.TryParse(dateTime, out var parsedValue);
        if (!success)
        {
            var error = $"Invalid certificate date time: " + dateTime;
            _logger.LogError(error);
            throw new InvalidOperationException(error);
        }

        return parsedValue;
    }

    /// <summary>
    /// All accepts at once. SelfSigned is compared with ==, so a self-signed certificate is
    /// accepted here only when SelfSigned is the exact setting. Every other case must pass
    /// X509Certificate2.Verify, the platform's default chain check against the system trust stores.
    /// </summary>
    private bool CheckAllowedCertificateType(X509Certificate2 certificate, CertificateTypes allowedCertificateTypes)
    {
        if (allowedCertificateTypes == CertificateTypes.All) 
            return true;

        if (certificate.IsSelfSigned() && allowedCertificateTypes == CertificateTypes.SelfSigned)
            return true;
                    
        _logger.LogInformation("No self signed certificate or no self signed certificates allowed - verify certificate chain");
        var chainVerificationOk = certificate.Verify();
        if (!chainVerificationOk)
            return ErrorFalse("Failed to verify certificate", certificate);
        
        _logger.LogInformation("Certificate verification ok");
        return true;
    }

    /// <summary>
    /// Returns false so that callers can log and reject in a single return statement.
    /// </summary>
    private bool ErrorFalse(string errorMessage, X509Certificate2 certificate)
    {
        _logger.LogError($"{errorMessage} subject = {certificate.Subject} thumbprint = {certificate.Thumbprint}");
        return false;
    }
    
    /// <summary>
    /// Adding root to ExtraStore lets the chain be built without the root being installed. The
    /// result is true when Build succeeds, root's thumbprint appears among the chain elements, and
    /// the status list is empty or holds at least one UntrustedRoot or NoError entry.
    /// </summary>
    public static bool VerifyCertificateChain(X509Certificate2 root, X509Certificate2 child, X509RevocationMode revocationMode = X509RevocationMode.NoCheck,
        X509RevocationFlag revocationFlag = X509RevocationFlag.EntireChain, X509VerificationFlags flags = X509VerificationFlags.NoFlag)
    {
        var chain = new X509Chain();
        chain.ChainPolicy.ExtraStore.Add(root);
        chain.ChainPolicy.RevocationMode = revocationMode;
        chain.ChainPolicy.RevocationFlag = revocationFlag;
        chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority; //so it can be a certificate without chain and so is its own authority (self signed)
        // Caller flags are added on top of the fixed flag and cannot remove
        // AllowUnknownCertificateAuthority.
        chain.ChainPolicy.VerificationFlags |= flags;
        
        var building = chain.Build(child);
        var contains = chain.ChainElements.Any(x => x.Certificate.Thumbprint == root.Thumbprint);
            
        return building 
               && contains //contains is checked by build but additional safety if it would be wrong
               && (chain.ChainStatus.Length == 0 || chain.ChainStatus.Any(s => s.Status == X509ChainStatusFlags.UntrustedRoot || s.Status == X509ChainStatusFlags.NoError)); // a fully trusted chain reports no status at all
    }
    
    /// <summary>
    /// Example: with ValidateValidityPeriod on and AllowedCertificateTypes set to SelfSigned, the
    /// result is IgnoreNotTimeValid | AllowUnknownCertificateAuthority |
    /// IgnoreEndRevocationUnknown. When the option is on, time validity is left out of the chain
    /// check because ValidateValidityPeriod already ran earlier with its two-hour margin.
    /// </summary>
    public static X509VerificationFlags BuildVerificationFlags(HttpsCertificateAuthenticationConfig config)
    {
        var verified = X509VerificationFlags.NoFlag;
        if (config.ValidateValidityPeriod)
            verified |= X509VerificationFlags.IgnoreNotTimeValid;
        if (config.AllowedCertificateTypes.HasFlag(CertificateTypes.SelfSigned))
        {
            verified |= X509VerificationFlags.AllowUnknownCertificateAuthority;
            verified |= X509VerificationFlags.IgnoreEndRevocationUnknown;
        }

        return verified;
    }
    
    
    /// <summary>
    /// SingleOnly marks a stored-thumbprint match; WithChain adds the chain check.
    /// </summary>
    private enum Validate
    {
        WithChain,
        SingleOnly
    }

}
