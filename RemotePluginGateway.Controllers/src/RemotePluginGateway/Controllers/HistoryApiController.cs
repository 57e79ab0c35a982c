/*
 * Exposes the pending-change history held by the injected history service. A token round trip
 * guards the reset of all pending changes, a push call forwards them, and a query reports whether
 * any entries exist. A reset needs a token from GetPendingsChangeDeleteTokenAsync first, and each
 * service outcome is mapped onto a generated result type.
 */
using Alvezo.Apis.RemotePluginManagement;
using OneOf;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.Controllers.Util;

namespace RemotePluginGateway.Controllers;

using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Linq;

[GHub.Identity.Api.Filters.AuthorizePermissionAttribute("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", GHub.Identity.Api.Filters.PermissionType.Denied)]
public class HistoryApiController : IHistoryController
{
    private readonly IHistoryService _historyService;

    public HistoryApiController(IHistoryService historyService)
    {
        _historyService = historyService;
    }

    public Task<GetPendingsChangeDeleteTokenResult> GetPendingsChangeDeleteTokenAsync(CancellationToken cancellationToken = default)
    {
        // The service creates the token and it is returned to the caller, who must send it back to
        // ResetAllPendingChangesAsync.
        Guid deletionToken = _historyService.CreateDeletionToken();

        return Task.FromResult<GetPendingsChangeDeleteTokenResult>(new GetPendingsChangeDeleteToken200ResponseDto
        {
            Token = deletionToken
        });
    }

    public async Task<ResetAllPendingChangesResult> ResetAllPendingChangesAsync(Guid token, CancellationToken cancellationToken = default)
    {
        // A token that the service refuses to invalidate stops the reset before any setup is read.
        if (_historyService.InvalidateDeletionToken(token) == false)
        {
            return ResetAllPendingChangesResult.TokenIsInvalid;
        }

        // The reset is done by the service's setup read, and a false result maps to
        // FailedToReadSetup.
        bool success = await _historyService.ReadSetupFromSelroLixAsync();
        return success
            ? ResetAllPendingChangesResult.AllPendingChangesReset
            : ResetAllPendingChangesResult.FailedToReadSetup(ErrorStatusDto.InvalidRequest.ToErrorResponse(new ErrorBodyDto { Status = success.ToString() }));
    }

    public async Task<PushPendingChangesResult> PushPendingChangesAsync(CancellationToken cancellationToken = default)
    {
        OneOf<OneOf.Types.Success, OneOf.Types.Error, MeldaTro.Gateway.Api.Results.Unavailable> result = await _historyService.PushSetupToSelroLixAsync();
        // Each of the three service outcomes maps to one result: success to sent, error to an
        // InvalidRequest body, and unavailable to a DomainOffline status.
        return result.Match(
            success => PushPendingChangesResult.AllPendingChangesSent,
            error => PushPendingChangesResult.FailedToReadSetup(ErrorStatusDto.InvalidRequest.ToErrorResponse(new ErrorBodyDto { Status = "failed" })),
            unavailable => PushPendingChangesResult.TheServiceIsNotAvailable(new ErrorResponseDto { Status = ErrorStatusDto.DomainOffline }));
    }

    public Task<HasPendingChangesResult> HasPendingChangesAsync(CancellationToken cancellationToken = default)
    {
        // Any entry in the service's Entries means pending changes exist, and an empty collection
        // gives false.
        return Task.FromResult<HasPendingChangesResult>(HasPendingChangesResult.OK(new HasPendingChanges200ResponseDto
        {
            HasChanges = _historyService.Entries.Any()
        }));
    }
}
