namespace Alvezo.Modules.DefaultServices.Implementation;
using Ports;
/// <summary>
/// Implementation of IApplicationDescription IApplicationDescriptionConfigure
/// </summary>
public class ApplicationDescription : IApplicationDescription, IApplicationDescriptionConfigure {
    /// <summary>
    /// Product info is fixed at construction; the API info can only be set through the configure
    /// interface.
    /// </summary>
    readonly ProductVersionInfo _versionInfo;
    /// <summary>
    /// Stays Invalid until the configure interface assigns the scanned versions.
    /// </summary>
    ApiVersionInfo _apiVersionInfoScannedFromModules = ApiVersionInfo.Invalid;

    /// <summary>
    /// Created with product version info
    /// </summary>
    /// <param name="info"></param>
    public ApplicationDescription(ProductVersionInfo info) {
        _versionInfo = info;
    }
    
    /// <summary>
    /// Product version info
    /// </summary>
    public ProductVersionInfo ProductVersionInfo => _versionInfo;
    
    /// <summary>
    /// Api version info scanned from modules.
    /// The available versions should be registered into AppDescription by the AppModule in
    /// the registration callback.
    /// </summary>
    public ApiVersionInfo ApiVersionInfoScannedFromModules => _apiVersionInfoScannedFromModules; 

    /// <summary>
    /// Implementation of  IApplicationDescriptionConfigure.ApiVersionInfoScannedFromModules - Property setter.
    /// </summary>
    ApiVersionInfo IApplicationDescriptionConfigure.ApiVersionInfoScannedFromModules {
        set => _apiVersionInfoScannedFromModules = value;
    }
}
