/*
 * Guid-keyed plugin store with lookups by display-name prefix and by loader id.
 */
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.API.Service.Database;

public interface IPluginsRepository : IBaseRepository<DbPlugin, Guid>
{
    IEnumerable<DbPlugin> FindByDisplayNamePrefix(string namePrefix);
    IEnumerable<DbPlugin> FindByLoaderId(Guid loaderId);
}
