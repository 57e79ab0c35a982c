/*
 * Exposes the module endpoints of the remote plugin management API and turns each service outcome
 * into a typed result. Each endpoint awaits one IModulesService call and maps the cases of the
 * returned OneOf onto a success or error result, with error bodies built through ToErrorResponse.
 * Bulk creation groups the requested items by plugin, makes one service call per plugin, and
 * collects successes and failures so that a partial outcome can report both.
 */
using Alvezo.Apis.RemotePluginManagement;
using GHub.Identity.Api.Filters;
using OneOf;
using OneOf.Types;
using RemotePluginGateway.API.Results;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Util;
using RemotePluginGateway.Controllers.Util;

namespace RemotePluginGateway.Controllers;

/// <summary>
/// Every action of the controller requires the API permission identified by this GUID.
/// </summary>
[AuthorizePermission("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", PermissionType.Api)]
public class ModulesApiController : IModulesController
{
    private readonly IModulesService _modulesService;

    public ModulesApiController(IModulesService modulesService)
    {
        _modulesService = modulesService;
    }

    public async Task<GetAllModulesResult> GetAllModulesAsync(
        Guid pluginId,
        ModuleTypeDto? moduleType,
        CancellationToken cancellationToken = default)
    {
        // A null moduleType is passed through to the service unchanged, and the result is
        // materialized with ToList before it is wrapped.
        var modules = await _modulesService.GetModules(pluginId, moduleType);
        return GetAllModulesResult.OK(modules.ToList());
    }

    public async Task<DeleteModuleResult> DeleteModuleAsync(Guid id, CancellationToken cancellationToken = default)
    {
        // The service deletes a collection, so the single id is wrapped in a one-element array;
        // the All and Some cases both map to Deleted, and only None yields not-found.
        OneOf<All, Some<Guid>, None> result = await _modulesService.DeleteModule(new[] { id });
        return result.Match(
            all => DeleteModuleResult.Deleted,
            some => DeleteModuleResult.Deleted,
            none => DeleteModuleResult.ModuleNotFound(ErrorStatusDto.NotFoundError.ToErrorResponse())
        );
    }

    public async Task<GetModuleResult> GetModuleAsync(Guid id, CancellationToken cancellationToken = default)
    {
        OneOf<PluginModuleDto, NotFound> module = await _modulesService.GetModule(id);
        return module.Match(
            GetModuleResult.OK,
            notFound => GetModuleResult.ModuleNotFound(ErrorStatusDto.NotFoundError.ToErrorResponse())
        );
    }

    public async Task<CreateModuleResult> CreateModuleAsync(
        Guid pluginId,
        ModuleTypeDto moduleType,
        CancellationToken cancellationToken = default)
    {
        OneOf<PluginModuleDto, ModuleLimitExceeded, NotFound> addModuleResult =
            await _modulesService.AddModule(pluginId, moduleType);

        // The created DTO is passed to Created as a method group; the limit case puts MaxCount
        // into the error body so the caller sees the cap that was hit.
        return addModuleResult.Match(
            CreateModuleResult.Created,
            limitExceeded => CreateModuleResult.ModuleLimitExceeded(
                ErrorStatusDto.ModuleLimitExceededError.ToErrorResponse(new ErrorBodyDto()
                {
                    MaxCount = limitExceeded.MaxCount,
                })),
            notFound => CreateModuleResult.PluginNotFound(
                ErrorStatusDto.PluginNotFoundError.ToErrorResponse())
        );
    }

    public async Task<CreateModuleBulkResult> CreateModuleBulkAsync(List<ModuleBulkCreateItemDto>? createModuleBulkRequest = null, CancellationToken cancellationToken = default)
    {
        // A missing body is rejected before any service call is made.
        if (createModuleBulkRequest == null)
        {
            return CreateModuleBulkResult.BadRequest;
        }
        var createdModules = new List<PluginModuleDto>();
        // A set of tuples, so repeated limit failures for the same plugin and cap collapse into
        // one error entry.
        var pluginsWithExceededModuleLimit = new HashSet<(Guid pluginId, int maxCount)>();
        var pluginsNotFound = new HashSet<Guid>();

        // Grouping by PluginId lets one AddModulesBulk call cover every type requested for a
        // plugin; for example, items (A, x), (B, y), (A, z) become two calls: A with [x, z] and B
        // with [y].
        IEnumerable<IGrouping<Guid, ModuleBulkCreateItemDto>> pluginIdsGrouped =
            createModuleBulkRequest.GroupBy(x => x.PluginId);

        foreach (IGrouping<Guid, ModuleBulkCreateItemDto> grouping in pluginIdsGrouped)
        {
            Guid pluginId = grouping.Key;
            List<ModuleTypeDto> moduleTypes = grouping.Select(x => x.ModuleType).ToList();

            List<OneOf<PluginModuleDto, ModuleLimitExceeded, NotFound>> moduleCreationResults =
                await _modulesService.AddModulesBulk(pluginId, moduleTypes);

            foreach (var result in moduleCreationResults)
            {
                // Each result is routed by its case: created modules accumulate, and a not-found
                // result records the plugin id once.
                result.Switch(
                    createdModules.Add,
                    limitExceeded => pluginsWithExceededModuleLimit.Add((pluginId, limitExceeded.MaxCount)),
                    notFound => pluginsNotFound.Add(pluginId)
                );
            }
        }

        // Success is judged by count alone: the call is Created only if every requested item
        // produced a module, and an empty request list yields Created with an empty list.
        if (createdModules.Count == createModuleBulkRequest.Count)
        {
            return CreateModuleBulkResult.Created(createdModules);
        }

        var errors = new List<ErrorResponseDto>();
        // One limit error is produced per distinct (plugin, cap) pair, with the plugin id carried
        // in AdditionalProperties.
        foreach (var (pluginId, maxCount) in pluginsWithExceededModuleLimit)
        {
            errors.Add(
                ErrorStatusDto.ModuleLimitExceededError.ToErrorResponse(new ErrorBodyDto()
                {
                    MaxCount = maxCount,
                    AdditionalProperties =
                    {
                        ["PluginId"] = pluginId,
                    },
                }));
        }

        // All missing plugins are reported together in a single not-found error listing their ids.
        if (pluginsNotFound.Any())
        {
            errors.Add(
                ErrorStatusDto.PluginNotFoundError.ToErrorResponse(new ErrorBodyDto()
                {
                    NotFound = [..pluginsNotFound],
                }));
        }

        // The partial response keeps the modules that were created alongside the errors, so the
        // caller knows what succeeded.
        var moduleBulkErrorResponse = new ModuleBulkErrorResponseDto()
        {
            SucceededModules = createdModules,
            Errors = errors,
        };
        return CreateModuleBulkResult.NotAllModulesCreated(moduleBulkErrorResponse);
    }
}
