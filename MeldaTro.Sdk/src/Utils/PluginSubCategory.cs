namespace MeldaTro.Sdk.Utils;
/// <summary>
/// Provides the possibility to publish and restrict the functionality of the plug-in for a more detailed resolution than the PluginKind does.
/// </summary>
public enum PluginSubCategory : uint
{
    /// <summary>
    /// No restrictions on the plug-in's functionality. 
    /// </summary>
    pscNone = 0,
    
    /// <summary>
    /// Publishes to the AUX-Server that the Plugin supports Analytic data.
    /// </summary>
    pscAdSupportedBitValue = 1u << 31,
}
