/*
 * Contract for adding, deleting and reading plugin modules. Adding one module returns the module
 * DTO, ModuleLimitExceeded carrying a maximum count, or NotFound. The bulk form returns a list of
 * those results.
 */
using OneOf;
using OneOf.Types;
using RemotePluginGateway.API.Results;
using MeldaTro.Gateway.Api.Service;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;
using Alvezo.Apis.RemotePluginManagement;
using RemotePluginGateway.API.Util;

namespace RemotePluginGateway.API.Service;

public interface IModulesService
{
    Task<OneOf<PluginModuleDto, ModuleLimitExceeded, NotFound>> AddModule(Guid pluginId, ModuleTypeDto moduleType);
    
    Task<List<OneOf<PluginModuleDto, ModuleLimitExceeded, NotFound>>> AddModulesBulk(Guid pluginId, IList<ModuleTypeDto> moduleTypes);

    /// <summary>
    /// Delete outcome: All, None, or Some&lt;Guid&gt; wrapping a read-only collection of Guids.
    /// </summary>
    Task<OneOf<All, Some<Guid>, None>> DeleteModule(IList<Guid> guids);

    Task<OneOf<PluginModuleDto, NotFound>> GetModule(Guid moduleId);

    /// <summary>
    /// The moduleType parameter is optional and defaults to null.
    /// </summary>
    Task<IEnumerable<PluginModuleDto>> GetModules(Guid pluginId, ModuleTypeDto? moduleType = null);
}
