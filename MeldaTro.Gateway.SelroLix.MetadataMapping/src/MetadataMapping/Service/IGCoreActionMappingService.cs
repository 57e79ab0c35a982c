using OneOf;
using OneOf.Types;
using MeldaTro.Gateway.SelroLix.ActionMapping.Models;

namespace MeldaTro.Gateway.SelroLix.MetadataMapping.Service;

/// <summary>
///     Service for SelroLix mapping configuration management operations.
/// </summary>
public interface IGCoreActionMappingService
{
    /// <summary>
    ///     Adds a new mapping configuration.
    /// </summary>
    /// <param name="mapping">The mapping configuration to add.</param>
    /// <returns>
    ///     <see cref="TemplatedSelroLixActionMappingConfig" />  if successful,
    ///     <see cref="None"/> if a conflict (mapping with same ID exists), or
    ///     <see cref="Error"/> on failure.
    /// </returns>
    OneOf<TemplatedSelroLixActionMappingConfig, None, Error<Exception>>
        CreateMapping(TemplatedSelroLixActionMappingConfig mapping);

    /// <summary>
    ///     Deletes an existing mapping configuration. Predefined mappings are excluded.
    /// </summary>
    /// <param name="id">The unique identifier of the mapping configuration.</param>
    /// <returns>
    ///     <c>true</c> if deleted and persisted; <c>false</c> if not found, predefined, or persisting failed.
    /// </returns>
    bool DeleteMapping(Guid id);

    /// <summary>
    ///     Retrieves all stored mapping configurations.
    /// </summary>
    /// <returns>A collection of SelroLix action mapping configurations, newly created if none exist.</returns>
    IEnumerable<TemplatedSelroLixActionMappingConfig> GetMappingConfigs();

    /// <summary>
    ///     Loads and applies the current mapping configuration.
    /// </summary>
    void ApplyCurrentConfig();

    /// <summary>
    ///     Updates an existing mapping configuration.
    /// </summary>
    /// <param name="cfg">The mapping configuration to update.</param>
    /// <returns>
    ///     <see cref="TemplatedSelroLixActionMappingConfig"/> if successful,
    ///     <see cref="None"/> if not found, or
    ///     <see cref="Error"/> on failure.
    /// </returns>
    OneOf<TemplatedSelroLixActionMappingConfig, None, Error<Exception>> 
        UpdateMapping(TemplatedSelroLixActionMappingConfig cfg);
}
