/*
 * Repository for deletion tokens keyed by Guid; its constructor ensures a unique index on Id
 * before any other use.
 */
using LiteDB;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Database;

public class DeletionTokenRepository : BaseRepository<DbDeletionToken, Guid>, IDeletionTokenRepository
{
    public DeletionTokenRepository(ILiteDatabase db) : base(db)
    {
        Collection.EnsureIndex(x => x.Id, unique: true);
    }
}
