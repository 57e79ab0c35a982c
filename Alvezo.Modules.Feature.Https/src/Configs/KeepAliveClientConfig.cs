namespace Alvezo.Modules.Feature.Https.Configs;

/// <summary>
/// https://learn.microsoft.com/en-us/aspnet/core/grpc/keepalive?view=aspnetcore-8.0
/// </summary>
public class KeepAliveClientConfig
{
    /// <summary>
    /// Section name for binding, equal to the class name.
    /// </summary>
    public static readonly string RootKey = nameof(KeepAliveClientConfig);

    public bool EnableKeepAlive { get; set; } = true;

    /// <summary>
    /// The client sends a keep-alive ping every 1 minute. To minmize traffic, while allowing lots of keepalive messages for server side. 
    /// If the sever doesn't respond to the client within 10 seconds, then the channel errors and the call fails.
    /// </summary>
    public TimeSpan ClientKeepAlivePingDelay { get; set; } = TimeSpan.FromMinutes(1);
    /// <summary>
    /// If no reply arrives within this time after a ping, the channel errors and calls on it fail.
    /// </summary>
    public TimeSpan ClientKeepAlivePingTimeout { get; set; } = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Allow client to ping the server without an active gRPC call.
    /// </summary>
    public bool ClientKeepAliveWithoutCalls { get; set; } = true;
}
