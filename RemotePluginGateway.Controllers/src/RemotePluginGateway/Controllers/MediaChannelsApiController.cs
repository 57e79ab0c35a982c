/*
 * Maps HTTP operations on media channels onto the injected media channel service and turns its
 * OneOf outcomes into the generated result types. Single-item calls return one success or a
 * not-found or bad-request result. The bulk calls handle items one by one in request order and
 * collect the successes and the failed IDs. They return full success only when every item
 * succeeded; otherwise they return the successes plus grouped errors.
 */
using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.Controllers.Util;

namespace RemotePluginGateway.Controllers;

using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System;
using System.Linq;

[GHub.Identity.Api.Filters.AuthorizePermissionAttribute("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", GHub.Identity.Api.Filters.PermissionType.Denied)]
public class MediaChannelsApiController : IMediaChannelsController
{
    private readonly IMediaChannelService _mediaChannelService;

    public MediaChannelsApiController(IMediaChannelService mediaChannelService)
    {
        _mediaChannelService = mediaChannelService;
    }

    public async Task<GetAllMediaChannelsResult> GetAllMediaChannelsAsync(Guid? pluginId, CancellationToken cancellationToken = default)
    {
        if (!pluginId.HasValue || pluginId == Guid.Empty)
        {
            // null or Guid.Empty for pluginId mean that all media channels shall be collected from all plugins
            var mediaChannels = await _mediaChannelService.GetMediaChannels();
            return GetAllMediaChannelsResult.OK(mediaChannels.ToList());
        }
        else
        {
            var mediaChannels = await _mediaChannelService.GetMediaChannels(pluginId.Value);
            return GetAllMediaChannelsResult.OK(mediaChannels.ToList());
        }
    }
    public async Task<DeleteMediaChannelResult> DeleteMediaChannelAsync(int globalNumber, CancellationToken cancellationToken = default)
    {
        // The single number is wrapped in a list because the service deletes a list; its all and
        // some outcomes both count as deleted, and only none yields not found.
        var result = await _mediaChannelService.DeleteMediaChannel(new List<int> { globalNumber });
        return result.Match(
            all => DeleteMediaChannelResult.Deleted,
            some => DeleteMediaChannelResult.Deleted,
            none => DeleteMediaChannelResult.MediaChannelNotFound(ErrorStatusDto.TheSpecifiedValidOrRequiredResourceWasNotFound.ToErrorResponse())
        );
    }
    public async Task<GetMediaChannelResult> GetMediaChannelAsync(int globalNumber, CancellationToken cancellationToken = default)
    {
        var result = await _mediaChannelService.GetMediaChannel(globalNumber);
        // A found channel is converted to the API shape with ToApiMediaChannel before it is
        // returned.
        return result.Match(
            channel => GetMediaChannelResult.OK(channel.ToApiMediaChannel()),
            notFound => GetMediaChannelResult.MediaChannelNotFound(ErrorStatusDto.TheSpecifiedValidOrRequiredResourceWasNotFound.ToErrorResponse())
        );
    }
    public async Task<UpdateMediaChannelResult> UpdateMediaChannelAsync(int globalNumber, MediaChannelInfoDto mediaChannelInfo, CancellationToken cancellationToken = default)
    {
        // A missing body is rejected before the service is called.
        if (mediaChannelInfo == null)
        {
            return new BadRequestResult();
        }

        var result = await _mediaChannelService.UpdateMediaChannel(globalNumber, mediaChannelInfo);

        // The service's second outcome, the source case, maps to a plain BadRequest without a
        // body, and the third maps to not found with an error body.
        return result.Match(
            UpdateMediaChannelResult.Updated,
            source => UpdateMediaChannelResult.BadRequest,
            notFound => UpdateMediaChannelResult.MediaChannelNotFound(ErrorStatusDto.TheSpecifiedValidOrRequiredResourceWasNotFound.ToErrorResponse())
        );
    }
    public async Task<CreateMediaChannelResult> CreateMediaChannelAsync(MediaChannelInfoDto mediaChannelInfo, CancellationToken cancellationToken = default)
    {
        if (mediaChannelInfo == null)
        {
            return CreateMediaChannelResult.BadRequest;
        }

        var result = await _mediaChannelService.AddMediaChannel(mediaChannelInfo);

        // A created channel is returned as Created, and an unknown source maps to SourceNotFound.
        return result.Match(
            CreateMediaChannelResult.Created,
            unknownSource => CreateMediaChannelResult.SourceNotFound(ErrorStatusDto.None.ToErrorResponse())
        );
    }

    public async Task<UpdateMediaChannelBulkResult> UpdateMediaChannelBulkAsync(List<MediaChannelDto> updateMediaChannelBulkRequest = null, CancellationToken cancellationToken = default)
    {
        // A null list is rejected, but an empty list falls through, passes the count check with
        // zero items and returns Updated with an empty list.
        if (updateMediaChannelBulkRequest == null)
        {
            return UpdateMediaChannelBulkResult.BadRequest;
        }

        var updatedMediaChannels = new List<MediaChannelDto>();
        var mediaChannelsUnknownSource = new List<Guid>();
        var mediaChannelsNotFound = new List<Guid>();

        // Items are updated one after another with awaits, not in parallel, so the successes keep
        // request order; a failing item does not stop the loop or undo earlier updates.
        foreach (MediaChannelDto mediaChannel in updateMediaChannelBulkRequest)
        {
            OneOf<MediaChannelDto, OneOf.Types.Unknown, OneOf.Types.NotFound> result = await _mediaChannelService.UpdateMediaChannel(mediaChannel);

            // Unknown-source and not-found failures are recorded by the item's Id, not by a global
            // number.
            result.Switch(
                 updatedMediaChannels.Add,
                 unknownSource => mediaChannelsUnknownSource.Add(mediaChannel.Id),
                 mcNotFound => mediaChannelsNotFound.Add(mediaChannel.Id)
            );
        }

        // Full success is judged by count. For example, three items with two updated and one not
        // found give 2 against 3, so the partial result below is built.
        if (updatedMediaChannels.Count == updateMediaChannelBulkRequest.Count)
        {
            return UpdateMediaChannelBulkResult.Updated(updatedMediaChannels);
        }

        // There is one error entry per failure kind, added only if that kind occurred; the example
        // above yields a single MediaChannelNotFound entry listing one Id, beside two succeeded
        // channels.
        var errors = new List<ErrorResponseDto>();
        if (mediaChannelsUnknownSource.Count > 0)
        {
            errors.Add(new()
            {
                Status = ErrorStatusDto.DomainNotFound,
                Body = new() { NotFound = mediaChannelsUnknownSource }
            });
        }
        if (mediaChannelsNotFound.Count > 0)
        {
            errors.Add(new()
            {
                Status = ErrorStatusDto.MediaChannelNotFound,
                Body = new() { NotFound = mediaChannelsNotFound }
            });
        }

        return UpdateMediaChannelBulkResult.NotAllMediaChannelsUpdated(
            new MediaChannelBulkErrorResponseDto
            {
                SucceededMediaChannels = updatedMediaChannels,
                Errors = errors
            });
    }

    public async Task<CreateMediaChannelBulkResult> CreateMediaChannelBulkAsync(List<MediaChannelInfoDto> createMediaChannelBulkRequest = null, CancellationToken cancellationToken = default)
    {
        if (createMediaChannelBulkRequest == null)
        {
            return CreateMediaChannelBulkResult.BadRequest;
        }

        var createdMediaChannels = new List<MediaChannelDto>();
        // This is a set, so several failed items with the same source yield one ID, and a missing
        // Source is recorded as Guid.Empty.
        var unknownModules = new HashSet<Guid>();
        // Uses the same sequential loop as the bulk update; each item is added on its own, and
        // earlier creations stay when later ones fail.
        foreach (MediaChannelInfoDto mediaChannelInfo in createMediaChannelBulkRequest)
        {
            OneOf<MediaChannelDto, OneOf.Types.Unknown> result = await _mediaChannelService.AddMediaChannel(mediaChannelInfo);

            result.Switch(
                createdMediaChannels.Add,
                unknownSource => unknownModules.Add(mediaChannelInfo.Source ?? Guid.Empty)
            );
        }

        // An empty request list passes this check with zero items and returns Created with an
        // empty list.
        if (createdMediaChannels.Count == createMediaChannelBulkRequest.Count)
        {
            return CreateMediaChannelBulkResult.Created(createdMediaChannels);
        }

        // An unknown source is the only failure kind here, so the partial result always carries
        // exactly one DomainNotFound error listing the distinct source IDs.
        return CreateMediaChannelBulkResult.NotAllMediaChannelsCreated(
            new MediaChannelBulkErrorResponseDto
            {
                SucceededMediaChannels = createdMediaChannels,
                Errors = new List<ErrorResponseDto>()
                {
                    new()
                    {
                        Status = ErrorStatusDto.DomainNotFound,
                        Body = new () { NotFound = unknownModules.ToList() }
                    }
                }
            });
    }
}
