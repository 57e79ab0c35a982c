/*
 * Module repository indexing Id and PluginId, with a lookup of every module belonging to one
 * plugin and a GetAll that returns the same as All.
 */
using LiteDB;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Database;

public class ModulesRepository : BaseRepository<DbModule, Guid>, IModulesRepository
{
    public ModulesRepository(ILiteDatabase db) : base(db)
    {
        Collection.EnsureIndex(x => x.Id, false);
        Collection.EnsureIndex(x => x.PluginId, false);
    }

    public IEnumerable<DbModule> FindByPluginId(Guid pluginId) => Collection.Find(e => e.PluginId == pluginId);
    public IEnumerable<DbModule> GetAll() => Collection.FindAll();
}
