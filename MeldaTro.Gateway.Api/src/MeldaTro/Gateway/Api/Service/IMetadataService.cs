/*
 * Asynchronously fetches extension schema infos as a list, cancellable through the passed token.
 */
using Alvezo.Apis.MetadataInfo;

namespace MeldaTro.Gateway.Api.Service;

public interface IMetadataService
{
    Task<List<ExtensionInfo>> GetExtensionSchemasAsync(CancellationToken cancellationToken);
}
