/*
 * Serves the extension schema list by awaiting the injected metadata service and wrapping whatever
 * list it returns in an OK result, with no filtering or error mapping.
 */
using Alvezo.Apis.MetadataInfo;
using MeldaTro.Gateway.Api.Service;

namespace MeldaTro.Gateway.Controllers;

using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System;


[GHub.Identity.Api.Filters.AuthorizePermissionAttribute("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", GHub.Identity.Api.Filters.PermissionType.Denied)]
public class MetadataApiController : IExtensionsController
{
    private readonly IMetadataService _metadataService;

    public MetadataApiController(IMetadataService metadataService)
    {
        _metadataService = metadataService;
    }

    public async Task<GetExtensionSchemasResult> GetExtensionSchemasAsync(CancellationToken cancellationToken = default)
    {
        // The cancellation token is passed on to the service, and a null list from it is not
        // replaced, so it reaches the OK result unchanged.
        List<ExtensionInfo>? extensionInfos = await _metadataService.GetExtensionSchemasAsync(cancellationToken);

        return GetExtensionSchemasResult.OK(extensionInfos);
    }
}
