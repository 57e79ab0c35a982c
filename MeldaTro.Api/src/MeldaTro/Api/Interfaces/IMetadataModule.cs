using System;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Interface for MetadataModules
/// </summary>
public interface IMetadataModule
{
    /// <summary>
    /// Links this metadata module to the image module with the given id.
    /// </summary>
    void LinkImageModule(Guid imageModuleId);
}
