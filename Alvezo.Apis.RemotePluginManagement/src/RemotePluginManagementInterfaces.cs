#nullable enable

namespace Alvezo.Apis.RemotePluginManagement
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public interface IPluginLoadersController
    {
        /// <summary>
        /// Get all connected plugin loaders.
        /// </summary>
        System.Threading.Tasks.Task<GetConnectedPluginLoadersResult> GetConnectedPluginLoadersAsync(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Get a plugin loader’s supported plugin types.
        /// </summary>
        System.Threading.Tasks.Task<GetPluginLoaderPluginTypesResult> GetPluginLoaderPluginTypesAsync(System.Guid id, System.Threading.CancellationToken cancellationToken = default);
    }

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public interface ISetupEditModeController
    {
        /// <summary>
        /// Checks whether the current calling user has setup edit mode access.
        /// </summary>
        System.Threading.Tasks.Task<HasEditModeAccessResult> HasEditModeAccessAsync(System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// Requests switching the setup edit mode on or off for the current calling user.
        /// </summary>
        System.Threading.Tasks.Task<RequestEditModeChangeResult> RequestEditModeChangeAsync(bool active, System.Threading.CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Operation feature of the routes that need the setup lock; the host supplies it and adds it as an action filter.
    /// </summary>
    public interface IRequireSetupAccessOperationFeature : Alvezo.Shared.Modules.MicroUi.IOperationFeature, Microsoft.AspNetCore.Mvc.Filters.IActionFilter
    {
    }

    /// <summary>
    /// Operation feature of the routes that change the setup; the host supplies it and adds it as a result filter.
    /// </summary>
    public interface IGeneratesHistoryEntryOperationFeature : Alvezo.Shared.Modules.MicroUi.IOperationFeature, Microsoft.AspNetCore.Mvc.Filters.IResultFilter
    {
    }
}
