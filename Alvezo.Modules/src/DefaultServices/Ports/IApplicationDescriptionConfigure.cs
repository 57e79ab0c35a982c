namespace Alvezo.Modules.DefaultServices.Ports;

/// <summary>
/// Write side of the scanned API versions, kept apart from the read interface.
/// </summary>
public interface IApplicationDescriptionConfigure
{
    /// <summary>
    ///     Sets the version information scanned from modules.
    /// </summary>
    /// <value>The version information scanned from modules.</value>
    ApiVersionInfo ApiVersionInfoScannedFromModules { set; }
}
