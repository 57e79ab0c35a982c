/*
 * Plugin repository indexing Id and LoaderId, with lookups of the plugins under one loader and by
 * display-name prefix.
 */
using System.IO.Compression;
using LiteDB;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Database;

public class PluginsRepository : BaseRepository<DbPlugin, Guid>, IPluginsRepository
{
    public PluginsRepository(ILiteDatabase db) : base(db)
    {
        Collection.EnsureIndex(x => x.Id, false);
        Collection.EnsureIndex(x => x.LoaderId, false);
    }

    public IEnumerable<DbPlugin> FindByLoaderId(Guid loaderId)
    {
        return Collection.Find(e => e.LoaderId == loaderId);
    }

    public IEnumerable<DbPlugin> FindByDisplayNamePrefix(string namePrefix)
    {
        // Null display names are excluded before StartsWith; matching is case-insensitive ordinal,
        // so an empty prefix returns every named plugin.
        return Collection.Find(e => e.DisplayName != null &&
                                    e.DisplayName.StartsWith(namePrefix, StringComparison.OrdinalIgnoreCase));
    }
}
