/*
 * Manages media channel records through the data service's repositories, converts between API DTOs
 * and database models, and reports outcomes as OneOf results instead of throwing. Creation and
 * both update paths first check that a requested source module exists. They then detach whatever
 * channel the repository already links to that module. New channels get the smallest unused
 * positive global number, chosen under a lock. Every method runs synchronously and returns an
 * already completed task.
 */
using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using OneOf.Types;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.Util;
using Unknown = OneOf.Types.Unknown;

namespace RemotePluginGateway.Service;

public class MediaChannelService : IMediaChannelService
{
    private readonly IDataService _dataService;
    /// <summary>
    /// Serializes reading the used global numbers and creating the channel, so two concurrent adds
    /// on this instance cannot pick the same free number.
    /// </summary>
    private readonly object _globalIdLock = new object();

    public MediaChannelService(IDataService dataService)
    {
        _dataService = dataService;
    }

    /// <summary>
    /// A null or Guid.Empty source skips the module check and the detach step. A source whose
    /// module is not found yields Unknown before anything is written.
    /// </summary>
    public Task<OneOf<MediaChannelDto, Unknown>> AddMediaChannel(MediaChannelInfoDto mediaChannelInfo)
    {
        if (mediaChannelInfo.Source is { } src && src != Guid.Empty)
        {
            if (_dataService.ModulesRepository.FindById(src) == null)
                return Task.FromResult<OneOf<MediaChannelDto, Unknown>>(new Unknown());

            var existingLink = _dataService.MediaChannelRepository.FindByLinkedModuleId(src);
            if (existingLink is not null)
            {
                // The previous owner is unlinked by setting its ModuleId to Guid.Empty, not null.
                existingLink.ModuleId = Guid.Empty;
                _dataService.MediaChannelRepository.Update(existingLink);
            }
        }

        DbMediaChannel created;
        lock (_globalIdLock)
        {
            // Scans the sorted numbers for the first gap starting at 1. For example, [1,2,4] moves
            // 1→2→3, then breaks at 4 and yields 3. [2,3] breaks at once and yields 1. An empty
            // list yields 1. Zero, negative or repeated values match nothing and are passed over.
            var usedGn = _dataService.MediaChannelRepository.All()
                .Select(c => c.GlobalId)
                .OrderBy(id => id)
                .ToList();
            var assignedGlobalId = 1;
            foreach (var gn in usedGn)
            {
                if (gn == assignedGlobalId)
                {
                    assignedGlobalId++;
                    continue;
                }
                if (gn > assignedGlobalId)
                    break;
            }

            // Each new channel gets a fresh random Guid as its Id, separate from its global
            // number.
            var dbModel = mediaChannelInfo.ToNewDbMediaChannel(Guid.NewGuid(), false, assignedGlobalId);
            created = _dataService.MediaChannelRepository.Create(dbModel);
        }

        return Task.FromResult<OneOf<MediaChannelDto, Unknown>>(created.ToApiMediaChannel());
    }

    /// <summary>
    /// Returns the database model itself, not a DTO, or NotFound when no record has this Id.
    /// </summary>
    public Task<OneOf<DbMediaChannel, NotFound>> GetMediaChannel(Guid id)
    {
        var dbModel = _dataService.MediaChannelRepository.FindById(id);
        return Task.FromResult<OneOf<DbMediaChannel, NotFound>>(dbModel is not null
            ? dbModel
            : new NotFound());
    }

    /// <summary>
    /// Same as the Id lookup, but keyed by the channel's global number.
    /// </summary>
    public Task<OneOf<DbMediaChannel, NotFound>> GetMediaChannel(int globalNumber)
    {
        var dbModel = _dataService.MediaChannelRepository.FindByGlobalNumber(globalNumber);
        return Task.FromResult<OneOf<DbMediaChannel, NotFound>>(dbModel is not null
            ? dbModel
            : new NotFound());
    }

    /// <summary>
    /// Returns NotFound if the global number is unknown. Returns Unknown if the source module is
    /// missing or the repository update reports failure.
    /// </summary>
    public Task<OneOf<MediaChannelDto, Unknown, NotFound>> UpdateMediaChannel(int globalNumber, MediaChannelInfoDto mediaChannelInfo)
    {
        var dbMediaChannel = _dataService.MediaChannelRepository.FindByGlobalNumber(globalNumber);
        if (dbMediaChannel is null)
            return Task.FromResult<OneOf<MediaChannelDto, Unknown, NotFound>>(new NotFound());

        if (mediaChannelInfo.Source is { } src && src != Guid.Empty)
        {
            if (_dataService.ModulesRepository.FindById(src) == null)
                return Task.FromResult<OneOf<MediaChannelDto, Unknown, NotFound>>(new Unknown());

            // When the channel already links to this module, the other-link search is skipped, so
            // the channel never detaches itself.
            if (dbMediaChannel.ModuleId != src)
            {
                var existingLink = _dataService.MediaChannelRepository.FindByLinkedModuleId(src);
                if (existingLink is not null)
                {
                    existingLink.ModuleId = Guid.Empty;
                    _dataService.MediaChannelRepository.Update(existingLink);
                }
            }
        }

        // Copies the DTO fields onto the loaded model in place, and that same instance is then
        // persisted and returned.
        dbMediaChannel.ApplyFrom(mediaChannelInfo);

        var updatedDbMediaChannel = _dataService.MediaChannelRepository.Update(dbMediaChannel);

        return Task.FromResult<OneOf<MediaChannelDto, Unknown, NotFound>>(!updatedDbMediaChannel
            ? new Unknown()
            : dbMediaChannel.ToApiMediaChannel());
    }

    /// <summary>
    /// Identifies the target by the DTO's Globalnumber. Otherwise it follows the same validation
    /// and detach steps as the overload above.
    /// </summary>
    public Task<OneOf<MediaChannelDto, Unknown, NotFound>> UpdateMediaChannel(MediaChannelDto mediaChannel)
    {
        var dbMediaChannel = _dataService.MediaChannelRepository.FindByGlobalNumber(mediaChannel.Globalnumber);
        if (dbMediaChannel is null)
            return Task.FromResult<OneOf<MediaChannelDto, Unknown, NotFound>>(new NotFound());

        if (mediaChannel.Source is { } src && src != Guid.Empty)
        {
            if (_dataService.ModulesRepository.FindById(src) == null)
                return Task.FromResult<OneOf<MediaChannelDto, Unknown, NotFound>>(new Unknown());

            if (dbMediaChannel.ModuleId != src)
            {
                var existingLink = _dataService.MediaChannelRepository.FindByLinkedModuleId(src);
                if (existingLink is not null)
                {
                    existingLink.ModuleId = Guid.Empty;
                    _dataService.MediaChannelRepository.Update(existingLink);
                }
            }
        }

        // The model returned by this mapping, not the loaded one, is what gets saved and converted
        // back.
        var updatedDbMediaChannel = mediaChannel.ApplyToExistingDbMediaChannel(dbMediaChannel);

        return Task.FromResult<OneOf<MediaChannelDto, Unknown, NotFound>>(_dataService.MediaChannelRepository.Update(updatedDbMediaChannel)
            ? updatedDbMediaChannel.ToApiMediaChannel()
            : new Unknown());
    }

    /// <summary>
    /// Numbers that are not found or fail to delete are skipped without error. For example, with
    /// [1,2,5] where only 1 and 2 exist, the result is Some([1,2]). With [3,3], the second lookup
    /// misses, so the result is Some([3]).
    /// </summary>
    public Task<OneOf<All, Some<int>, None>> DeleteMediaChannel(IList<int> globalNumbers)
    {
        var deletedGlobalNrs = new List<int>();
        foreach (var globalNr in globalNumbers)
        {
            var dbModel = _dataService.MediaChannelRepository.FindByGlobalNumber(globalNr);
            if (dbModel is null)
                continue;

            var deleteResult = _dataService.MediaChannelRepository.Delete(dbModel.Id);
            if (deleteResult)
                deletedGlobalNrs.Add(globalNr);
        }

        // An empty input list gives 0 == 0 and reports All.
        if (deletedGlobalNrs.Count == globalNumbers.Count)
            return Task.FromResult<OneOf<All, Some<int>, None>>(new All());

        if (deletedGlobalNrs.Count == 0)
            return Task.FromResult<OneOf<All, Some<int>, None>>(new None());

        return Task.FromResult<OneOf<All, Some<int>, None>>(new Some<int>(deletedGlobalNrs));
    }

    public Task<IReadOnlyCollection<MediaChannelDto>> GetMediaChannels()
    {
        var allMediaChannels = _dataService.MediaChannelRepository.All().Select(c => c.ToApiMediaChannel()).ToList();
        return Task.FromResult<IReadOnlyCollection<MediaChannelDto>>(allMediaChannels.AsReadOnly());
    }

    public Task<IReadOnlyCollection<MediaChannelDto>> GetMediaChannels(Guid pluginId)
    {
        // Collects the Ids of the plugin's modules, then keeps only channels whose ModuleId is set
        // and appears among them. Channels with a null ModuleId are never returned.
        var modules = _dataService.ModulesRepository.FindByPluginId(pluginId).Select(m => m.Id).ToList();
        var allMediaChannels = _dataService.MediaChannelRepository.All()
            .Where(c => c.ModuleId.HasValue && modules.Contains(c.ModuleId.Value))
            .Select(c => c.ToApiMediaChannel()).ToList();
        return Task.FromResult<IReadOnlyCollection<MediaChannelDto>>(allMediaChannels.AsReadOnly());
    }

    /// <summary>
    /// Finds the channel currently linked to the given module. This is the same lookup the add and
    /// update paths use to detach a previous owner.
    /// </summary>
    public Task<OneOf<DbMediaChannel, NotFound>> GetMediaChannelByModuleId(Guid moduleId)
    {
        var dbModel = _dataService.MediaChannelRepository.FindByLinkedModuleId(moduleId);
        return Task.FromResult<OneOf<DbMediaChannel, NotFound>>(dbModel is not null
            ? dbModel
            : new NotFound());
    }
}
