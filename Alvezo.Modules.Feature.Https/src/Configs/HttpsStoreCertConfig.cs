using System.Security.Cryptography.X509Certificates;

namespace Alvezo.Modules.Feature.Https.Configs;

/// <summary>
/// One certificate in a system store, found by thumbprint first, then by subject
/// ("HttpsSslServer:Certificate" for the server SSL certificate).
/// </summary>
public class HttpsStoreCertConfig
{
    public static readonly string DefaultRootKey = HttpsStoreCertConfigBase.DefaultRootKey + ":Certificate";

    public string Subject { get; set; } = string.Empty;
    public string Thumbprint { get; set; } = string.Empty;
    public StoreLocation Location { get; set; } = StoreLocation.LocalMachine;
    public StoreName Store { get; set; } = StoreName.My;
}

/// <summary>
/// The server SSL section: the URL(s) to listen on (';'-separated) and the certificate to serve.
/// </summary>
public class HttpsStoreCertConfigBase
{
    public static readonly string DefaultRootKey = "HttpsSslServer";

    public string Url { get; set; } = string.Empty;
    public HttpsStoreCertConfig Certificate { get; set; } = new();
}

/// <summary>
/// A certificate used for authentication (root for incoming clients, client certificate for
/// outgoing calls, expected server certificate).
/// </summary>
public class HttpsAuthCertConfig : HttpsStoreCertConfig
{
    public new static readonly string DefaultRootKey = HttpsCertificateAuthenticationConfig.DefaultRootKey + ":Certificate";
}

/// <summary>
/// Base of the sections that name one authentication certificate.
/// </summary>
public class HttpsCertificateConfigBase
{
    public HttpsAuthCertConfig Certificate { get; set; } = new();
}
