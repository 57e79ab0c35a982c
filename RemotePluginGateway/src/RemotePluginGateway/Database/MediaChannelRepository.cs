/*
 * Media channel repository that indexes Id and ModuleId and adds lookups by display-name prefix,
 * linked module and global number.
 */
using LiteDB;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.Database;

public class MediaChannelRepository : BaseRepository<DbMediaChannel, Guid>, IMediaChannelRepository
{
    public MediaChannelRepository(ILiteDatabase db) : base(db)

    {
        Collection.EnsureIndex(x => x.Id, false);
        Collection.EnsureIndex(x => x.ModuleId, false);
    }

    public IEnumerable<DbMediaChannel> FindByDisplayNamePrefix(string namePrefix)
    {
        // Skips channels without a display name; the prefix match ignores case, so "cam" finds
        // "Camera 1".
        return Collection.Find(e => e.DisplayName != null &&
                                    e.DisplayName.StartsWith(namePrefix, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns one matching channel, or null when none is linked to that module.
    /// </summary>
    public DbMediaChannel? FindByLinkedModuleId(Guid moduleId) => Collection.FindOne(e => e.ModuleId == moduleId);

    public DbMediaChannel? FindByGlobalNumber(int globalNumber) => Collection.FindOne(e => e.GlobalId == globalNumber);
}
