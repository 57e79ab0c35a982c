/*
 * Builds the list of extension descriptions returned by the metadata info API. It fills a
 * SchemaRegistry through ExtensionSchemas.RegisterSchemas, then registers each schema from the
 * extension schema cache under its description, merging schemas whose names collide. Each
 * registered schema is then converted, recursively through group, list and value nodes, into the
 * API's ExtensionInfo shape. Any failure, including cancellation, is logged and yields an empty
 * list.
 */
namespace MeldaTro.Gateway.Service;

using Alvezo.Apis.MetadataInfo;
using MeldaTro.Gateway.Api.Service;
using Alvezo.Metadata;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.Metadata.Common;
using ExtensionSchema = Alvezo.Metadata.ExtensionSchema;

public class MetadataService : IMetadataService
{
    private readonly IExtensionSchemaCache _extensionSchemaCache;
    private readonly ILogger<IMetadataService> _logger;

    public MetadataService(
        IExtensionSchemaCache extensionSchemaCache,
        ILogger<IMetadataService> logger)
    {
        _extensionSchemaCache = extensionSchemaCache;
        _logger = logger;
    }

    public async Task<List<ExtensionInfo>> GetExtensionSchemasAsync(CancellationToken cancellationToken = default)
    {
        var registry = new SchemaRegistry();
        // Any entry this adds to Schemas is already present when cache schemas are registered, so
        // a cache schema under an equal name goes through the merge path in Register.
        ExtensionSchemas.RegisterSchemas(registry);
        try
        {
            var schemas = await _extensionSchemaCache.GetExtensionSchemasAsync(cancellationToken);

            foreach (var schema in schemas)
            {
                // A blank description gets a fresh name such as NewExtension_ followed by a new
                // Guid, so such schemas never merge, while two schemas both described as
                // "Detections" merge into one entry.
                var name = !string.IsNullOrWhiteSpace(schema.Description) ? schema.Description : $"NewExtension_{Guid.NewGuid()}";
                registry.Register(name, schema);
            }

            // Conversion runs inside the try, so one schema with an unknown node or value type
            // throws and the whole call returns an empty list.
            return registry.Schemas.Select(kvp => ConvertSchema(kvp.Key, kvp.Value)).ToList();
        }
        catch (OperationCanceledException)
        {
            _logger?.LogInformation("GetExtensionSchemasAsync was cancelled.");
            return new List<ExtensionInfo>();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "Failed to get extension schemas.");
            return new List<ExtensionInfo>();
        }
    }

    private static ExtensionInfo ConvertSchema(string name, ExtensionSchema schema)
    {
        var result = new ExtensionInfo
        {
            Name = name,
            Event = schema.IsEvent,
            Description = schema.Description ?? string.Empty,
            Schema = [.. ConvertSchemaProperties(schema)]
        };

        return result;
    }

    /// <summary>
    /// Converts a metadata schema definition to its info schema counterpart
    /// </summary>
    private static Alvezo.Apis.MetadataInfo.ExtensionSchema ConvertSchema(ISchema schema)
    {
        // Groups recurse through ConvertSchemaProperties and lists through their element schema,
        // so nesting depth is bounded only by the schema itself.
        Alvezo.Apis.MetadataInfo.ExtensionSchema result = schema switch
        {
            GroupSchema groupSchema => new()
            {
                Description = groupSchema.Description,
                Group = [.. ConvertSchemaProperties(groupSchema)],
            },
            ListSchema listSchema => new()
            {
                Description = listSchema.Description,
                List = new()
                {
                    Items = ConvertSchema(listSchema.Element),
                }
            },
            ValueSchema valueSchema => new()
            {
                Description = valueSchema.Description,
                Value = new()
                {
                    Type = valueSchema.Type switch
                    {
                        // the API has no uuid type: a uuid travels as its string
                        Alvezo.Metadata.ValueType.String or Alvezo.Metadata.ValueType.Uuid => Alvezo.Apis.MetadataInfo.ValueType.String,
                        Alvezo.Metadata.ValueType.Double => Alvezo.Apis.MetadataInfo.ValueType.Double,
                        Alvezo.Metadata.ValueType.Int64 => Alvezo.Apis.MetadataInfo.ValueType.Int64,
                        Alvezo.Metadata.ValueType.Boolean => Alvezo.Apis.MetadataInfo.ValueType.Boolean,
                        Alvezo.Metadata.ValueType.DateTimeOffset => Alvezo.Apis.MetadataInfo.ValueType.DateTime,
                        _ => throw new ArgumentOutOfRangeException()
                    },
                    Example = valueSchema.Example?.ToString()
                }
            },
            _ => throw new InvalidDataException("Unknown schema type encountered")
        };

        return result;
    }

    /// <summary>
    /// The result is lazy; the collection spreads in the callers materialize it.
    /// </summary>
    private static IEnumerable<GroupProperty> ConvertSchemaProperties(GroupSchema schema)
    {
        return schema.Properties.Select(kvp => new GroupProperty
        {
            Name = kvp.Key,
            Type = ConvertSchema(kvp.Value)
        });
    }
    
     public class SchemaRegistry : ISchemaRegistry
        {
            public readonly Dictionary<string, ExtensionSchema> Schemas = new();
            
            /// <summary>
            /// On a name clash the first schema object is kept, including its IsEvent and
            /// Description, and the new schema's properties are copied into it, overwriting any
            /// property with the same key; for example, {a, b} then {b, c} gives {a, b, c} with b
            /// taken from the second.
            /// </summary>
            public void Register(string name, ExtensionSchema schema)
            {
                // merge existing schemas if an extension with the same description exists
                if (Schemas.TryGetValue(name, out var extension))
                {
                    foreach (var kvp in schema.Properties)
                    {
                        extension.Properties[kvp.Key] = kvp.Value;
                    }
                }
                else
                {
                    Schemas.Add(name, schema);
                }
            }
        }
}
