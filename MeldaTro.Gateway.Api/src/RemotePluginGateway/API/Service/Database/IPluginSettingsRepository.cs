using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.API.Service.Database;

/// <summary>
/// Plugin settings keyed by the plugin's id.
/// </summary>
public interface IPluginSettingsRepository : IBaseRepository<DbPluginSettings, Guid>
{
}
