/*
 * Stores per-module settings with non-unique indexes on ModuleId and PluginId, so all settings of
 * one plugin can be found or removed in one call.
 */
using LiteDB;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Database;

public class PluginModuleSettingsRepository : BaseRepository<DbModuleSettings, Guid>, IPluginModuleSettingsRepository
{
    public PluginModuleSettingsRepository(ILiteDatabase db) : base(db)
    {
        Collection.EnsureIndex(x => x.ModuleId, false);
        Collection.EnsureIndex(x => x.PluginId, false);
    }

    /// <summary>
    /// Returns how many documents were removed; 0 if the plugin has none.
    /// </summary>
    public int DeleteByPluginId(Guid pluginId) => Collection.DeleteMany(e => e.PluginId == pluginId);

    public IEnumerable<DbModuleSettings> FindByPluginId(Guid pluginId) => Collection.Find(e => e.PluginId == pluginId);
}
