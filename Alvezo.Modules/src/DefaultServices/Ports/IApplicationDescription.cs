namespace Alvezo.Modules.DefaultServices.Ports;

/// <summary>
/// Read side of the application's product and API version data.
/// </summary>
public interface IApplicationDescription
{
    /// <summary>
    /// Product version of the running application.
    /// </summary>
    ProductVersionInfo ProductVersionInfo { get; }

    /// <summary>
    ///     Gets the version information scanned from modules.
    /// </summary>
    /// <value>The version information scanned from modules.</value>
    ApiVersionInfo ApiVersionInfoScannedFromModules { get; }
}
