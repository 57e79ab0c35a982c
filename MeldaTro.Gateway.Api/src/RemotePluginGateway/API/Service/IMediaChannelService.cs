/*
 * Contract for managing media channels. Failures come back as OneOf cases such as Unknown or
 * NotFound instead of exceptions. A channel is found by Guid, by global number or by its source
 * module. Single reads return the stored DbMediaChannel, while writes and listings return DTOs.
 */
using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using OneOf.Types;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.API.Service.Database.Models;

namespace RemotePluginGateway.API.Service;

public interface IMediaChannelService
{
    Task<OneOf<MediaChannelDto, Unknown>> AddMediaChannel(MediaChannelInfoDto mediaChannelInfo);
    
    Task<OneOf<DbMediaChannel, NotFound>> GetMediaChannel(Guid id);
    
    Task<OneOf<DbMediaChannel, NotFound>> GetMediaChannel(int globalNumber);

    Task<OneOf<MediaChannelDto, Unknown, NotFound>> UpdateMediaChannel(int globalNumber, MediaChannelInfoDto mediaChannel);
    Task<OneOf<MediaChannelDto, Unknown, NotFound>> UpdateMediaChannel(MediaChannelDto mediaChannel);
    
    /// <summary>
    /// Bulk delete by global numbers. The outcome is All, None, or Some&lt;int&gt; carrying a
    /// read-only collection of ints.
    /// </summary>
    Task<OneOf<All, Some<int>, None>> DeleteMediaChannel(IList<int> globalNumbers);

    Task<IReadOnlyCollection<MediaChannelDto>> GetMediaChannels();
    
    Task<IReadOnlyCollection<MediaChannelDto>> GetMediaChannels(Guid pluginId);

    Task<OneOf<DbMediaChannel, NotFound>> GetMediaChannelByModuleId(Guid moduleId);
}
