/*
 * Picks and caches a data mapping for a type. Known primitives reuse shared instances, enums and
 * ICollection<T> types get dedicated mappings, and other types are built as models by a fresh
 * builder that rejects self-referencing types. The static Map methods look up a type's mapping and
 * convert in either direction.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Alvezo.Metadata.Mapping;

public class MappingBuilder
{
    /// <summary>
    /// Types whose model mapping this builder is still constructing. Meeting one again before it
    /// finishes means the type refers to itself.
    /// </summary>
    private readonly HashSet<Type> _currentlyEvaluating = [];

    private static readonly Dictionary<Type, IDataMapping> _primitiveMappers = new()
        {
            { typeof(bool), BoolDataMapping.Instance },
            { typeof(byte), IntDataMapping<byte>.Instance },
            { typeof(sbyte), IntDataMapping<sbyte>.Instance },
            { typeof(uint), IntDataMapping<uint>.Instance },
            { typeof(int), IntDataMapping<int>.Instance },
            { typeof(ulong), IntDataMapping<ulong>.Instance },
            { typeof(long), IntDataMapping<long>.Instance },
            { typeof(float), FloatDataMapping<float>.Instance},
            { typeof(double), FloatDataMapping<double>.Instance},
            { typeof(DateTime), DateTimeDataMapping.Instance},
            { typeof(DateTimeOffset), DateTimeOffsetDataMapping.Instance},
            { typeof(string), StringDataMapping.Instance },
        };

    private static readonly ConcurrentDictionary<Type, IDataMapping> _cachedDataMappings = new();

    public static DataNode? Map(object obj) => GetDataMapping(obj.GetType()).ToDataNode(obj);

    public static object? Map(DataNode node, Type type) => GetDataMapping(type).FromDataNode(node);

    public static IDataMapping GetDataMapping(Type modelType)
    {
        if (_cachedDataMappings.TryGetValue(modelType, out IDataMapping? mapping))
        {
            return mapping;
        }

        var builder = new MappingBuilder();
        mapping = builder.BuildTypeDataMapping(modelType);
        // If a concurrent caller stored a mapping first, TryAdd keeps that one, and this call
        // still returns its own.
        _ = _cachedDataMappings.TryAdd(modelType, mapping);
        return mapping;
    }

    public IDataMapping BuildTypeDataMapping(Type type)
    {
        if (_primitiveMappers.TryGetValue(type, out IDataMapping? mapping)) return mapping;

        if (type.IsEnum) return new EnumDataMapping(type);

        // Finds the implemented ICollection<T>. For example, List<int> gives ICollection<int> and
        // element type int, whose mapping is built recursively.
        Type? iCollectionTypeArg = type
            .FindInterfaces((t, _) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ICollection<>), null)
            .FirstOrDefault();

        if (iCollectionTypeArg is not null)
        {
            var elementType = iCollectionTypeArg.GetGenericArguments()[0];
            var innerMapping = BuildTypeDataMapping(elementType);
            return new CollectionDataMapping(elementType, innerMapping);
        }

        // Only model types are tracked here, because primitives, enums and collections return
        // earlier.
        if (!_currentlyEvaluating.Add(type))
        {
            throw new NotSupportedException("recursive types are not allowed");
        }

        mapping = ModelDataMapping.FromType(this, type);

        _ = _currentlyEvaluating.Remove(type);
        return mapping;
    }
}
