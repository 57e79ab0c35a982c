/*
 * Holds fixed gRPC and plugin timing values, plus a config class whose client reconnect interval
 * defaults to five seconds.
 */
using System;

namespace MeldaTro.Api.Constants;

public class ConfigurableTimeConstantsConfig
{
    public static string RootKey = "TimeConstants";

    /// <summary>
    /// The public setter lets configuration replace the five-second default.
    /// </summary>
    public TimeSpan ClientReconnectInterval { get; set; } = TimeSpan.FromSeconds(5);
}

public static class TimeConstants
{
    public static TimeSpan GrpcMessageTimeout { get; } = TimeSpan.FromSeconds(30);
    public static TimeSpan ServerConnectionCheckInterval { get; } = TimeSpan.FromSeconds(10);
    public static TimeSpan ClientResetTimeout { get; } = TimeSpan.FromSeconds(50);
    public static TimeSpan MaxCreatePluginInstanceTimeout { get; } = TimeSpan.FromMinutes(5);
}
