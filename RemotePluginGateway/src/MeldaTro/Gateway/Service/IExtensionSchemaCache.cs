/*
 * Exposes extension schemas as a property and through a cancellable asynchronous fetch.
 */
using Alvezo.Metadata;

namespace MeldaTro.Gateway.Service;

public interface IExtensionSchemaCache
{
  IReadOnlyList<ExtensionSchema> ExtensionSchemas { get; }

  Task<IReadOnlyList<ExtensionSchema>> GetExtensionSchemasAsync(CancellationToken cancellationToken = default);
}
