/*
 * Writes each service configuration value as its own line, either to System.Diagnostics.Trace or
 * at Information level to an ILogger. Both overloads emit the same seven entries in the same
 * order, so a change to one should be mirrored in the other.
 */
using Alvezo.GHub.Sdk.Models;

using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Extensions;


/// <summary>
/// Extension methods for logging service configuration parameters.
/// </summary>
public static class ServiceConfigParametersExtensions
{
    /// <summary>
    /// Logs the service configuration parameters to the debug trace output.
    /// </summary>
    /// <param name="parameters">The service configuration parameters to log.</param>
    public static void Log(this ServiceConfigParameters parameters)
    {
        System.Diagnostics.Trace.WriteLine("Service path: " + parameters.ServicePath);
        System.Diagnostics.Trace.WriteLine("Geutebrück Hub Url: " + parameters.GHubUrl);
        System.Diagnostics.Trace.WriteLine("User: " + parameters.User);
        // The password text itself is not written. A null or empty password prints nothing after
        // the label, and any other value prints eight asterisks, so the line only shows whether
        // one is set.
        System.Diagnostics.Trace.WriteLine("Password: " + (string.IsNullOrEmpty(parameters.Password) ? string.Empty : "********"));
        System.Diagnostics.Trace.WriteLine($"RefreshServiceID: {parameters.RefreshServiceID}");
        System.Diagnostics.Trace.WriteLine("Service4cc: " + parameters.Service4cc);
        System.Diagnostics.Trace.WriteLine($"RefreshServiceToken: {parameters.RefreshServiceToken}");
    }
    
    /// <summary>
    /// This overload goes through the supplied logger rather than Trace, so its output follows that
    /// logger's filters and providers.
    /// </summary>
    public static void Log(this ServiceConfigParameters parameters, ILogger log)
    {
        log.LogInformation("Service path: " + parameters.ServicePath);
        log.LogInformation("Geutebrück Hub Url: " + parameters.GHubUrl);
        log.LogInformation("User: " + parameters.User);
        log.LogInformation("Password: " + (string.IsNullOrEmpty(parameters.Password) ? string.Empty : "********"));
        log.LogInformation($"RefreshServiceID: {parameters.RefreshServiceID}");
        log.LogInformation("Service4cc: " + parameters.Service4cc);
        log.LogInformation($"RefreshServiceToken: {parameters.RefreshServiceToken}");
    }
}
