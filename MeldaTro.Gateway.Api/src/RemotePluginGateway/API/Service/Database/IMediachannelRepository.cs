/*
 * Guid-keyed media channel store that adds queries by display-name prefix, returning many, and by
 * linked module or global number, returning one or null.
 */
using RemotePluginGateway.API.Service.Database.Models;
using System.ComponentModel.Design;
using System.Text.Json;

namespace RemotePluginGateway.API.Service.Database;

public interface IMediaChannelRepository : IBaseRepository<DbMediaChannel, Guid>
{
    IEnumerable<DbMediaChannel> FindByDisplayNamePrefix(string namePrefix);
    DbMediaChannel? FindByLinkedModuleId(Guid moduleId);
    DbMediaChannel? FindByGlobalNumber(int globalNumber);
}
