namespace RemotePluginGateway.API.Service.Database.Models;

/// <summary>
/// Frame rate mode stored for a channel.
/// </summary>
public enum DbFps
{
    Ccir,
    Eia,
    Free
}
