namespace Alvezo.Modules.Feature.Https.HttpsCommand.AutoCheck;

/// <summary>
/// Result of the main certificate validation.
/// </summary>
public record struct CertAutoCheckSimple(bool ConfigOk, string Description);

/// <summary>
/// Entry for main certificate validation status.
/// </summary>
public record struct CertHttpsDefault(bool UseCertificates, bool UseSsl, bool UseAuth, bool UseClientToServerAuth, bool UseValidateServerSslCheck, bool CallingUserIsAdmin, bool AdminRightsNeeded, bool MixedCurrentUserLocal);

/// <summary>
/// Result of certificate validation with connection to server.
/// </summary>
public record struct ConnectionCheckResult(ConnectionResult ConnectionResult);
