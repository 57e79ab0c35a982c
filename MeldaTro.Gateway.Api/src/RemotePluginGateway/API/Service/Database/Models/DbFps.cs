namespace RemotePluginGateway.API.Service.Database.Models;

/// <summary>
/// Frame rate mode stored for a channel.
/// </summary>
public enum DbFps
{
    Ccir,
    Eia,
    Free,

    // Names the setup import (MeldaTro.Gateway.SelroLix) uses: CCIR is 25 fps, EIA 30 fps.
    _25 = Ccir,
    _30 = Eia,
    _Default = Free
}
