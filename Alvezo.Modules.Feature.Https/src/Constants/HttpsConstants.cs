namespace Alvezo.Modules.Feature.Https.Constants;

public static class HttpsConstants
{
    /// <summary>
    /// Name of the HttpClient that presents the client authentication certificate.
    /// </summary>
    public const string HttpClientAuth = "HttpClientAuth";
}
