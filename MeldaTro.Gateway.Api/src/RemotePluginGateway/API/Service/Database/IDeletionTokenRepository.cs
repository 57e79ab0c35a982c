using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.API.Service.Database;

/// <summary>
/// Deletion tokens that allow the history to be reset.
/// </summary>
public interface IDeletionTokenRepository : IBaseRepository<DbDeletionToken, Guid>
{
}
