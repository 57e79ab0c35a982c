namespace Alvezo.Apis.RemotePluginManagement
{
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.19.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v10.0.0.0))")]
    public partial interface IModulesController
    {
        /// <summary>
        /// method to configure one module of a specific module type for a specific plugin instance
        /// </summary>
        /// <param name="pluginId">
        /// Available requests: POST
        ///            The id of the plugin instance for which the module is configured
        ///        </param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CreateModuleResult> CreateModuleAsync(System.Guid pluginId, ModuleTypeDto moduleType, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to request the modules of a specific plugin instance, optionally of one module type
        /// </summary>
        /// <param name="pluginId">
        /// Available requests: GET
        ///            The id of the plugin instance for which the module is requested
        ///        </param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GetAllModulesResult> GetAllModulesAsync(System.Guid pluginId, ModuleTypeDto? moduleType = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to configure modules for several plugin instance 
        /// </summary>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<CreateModuleBulkResult> CreateModuleBulkAsync(System.Collections.Generic.List<ModuleBulkCreateItemDto> createModuleBulkRequest = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to request the properties of a device module
        /// </summary>
        /// <param name="id">
        /// Available requests: GET
        ///            The id of the module for which the properties are requested
        ///        </param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GetModuleResult> GetModuleAsync(System.Guid id, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>
        /// method to delete a module for a specific plugin instance 
        /// </summary>
        /// <param name="id">
        /// Available requests: DELETE 
        ///            The id of the module for which the module is deleted
        ///        </param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeleteModuleResult> DeleteModuleAsync(System.Guid id, System.Threading.CancellationToken cancellationToken = default);
    }
}
