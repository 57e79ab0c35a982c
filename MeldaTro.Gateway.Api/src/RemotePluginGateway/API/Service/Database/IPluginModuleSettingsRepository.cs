/*
 * Guid-keyed module settings store, queried and bulk-deleted by plugin, where the delete returns a
 * count.
 */
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.API.Service.Database;

public interface IPluginModuleSettingsRepository : IBaseRepository<DbModuleSettings, Guid>
{
    IEnumerable<DbModuleSettings> FindByPluginId(Guid pluginId);
    int DeleteByPluginId(Guid pluginId);
}
