/*
 * Guid-keyed module store that also lists all modules or those of one plugin.
 */
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.API.Service.Database;

public interface IModulesRepository : IBaseRepository<DbModule, Guid>
{
    IEnumerable<DbModule> GetAll();
    IEnumerable<DbModule> FindByPluginId(Guid pluginId);
}
