namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Provides plugins access to the SelroLix configuration
/// </summary>
public interface IPluginConfig
{
    /// <summary>
    /// Returns null when no configuration is available.
    /// </summary>
    string? GetPluginConfiguration();
}
