namespace Alvezo.Modules.Feature.Https.Configs;

public class KeepAliveServerConfig
{
    /// <summary>
    /// Section name for binding, equal to the class name.
    /// </summary>
    public static readonly string RootKey = nameof(KeepAliveServerConfig);

    public bool EnableKeepAlive { get; set; } = true;
    public bool EnableDebugLogging { get; set; } = false;

    /// <summary>
    /// The server sends a ping every minute. If the client doesn't respond within 30 seconds, the connection fails and is dropped.
    /// </summary>
    public TimeSpan ServerKeepAliveTime { get; set; } = TimeSpan.FromMinutes(1);
    /// <summary>
    /// Used as the HTTP/2 ping timeout, not as the gap between pings.
    /// </summary>
    public TimeSpan ServerKeepAliveInterval { get; set; } = TimeSpan.FromSeconds(30);
    public bool ServerEnableConnectionLogging { get; set; } = false;
}
