/*
 * Converts protobuf schema DTOs into Alvezo.Metadata schema objects. MapFromDto on an
 * ExtensionSchemaDto maps each property through the SchemaDto overload, which dispatches on the
 * oneof case to a value, enum, list or group mapper. The list and group mappers call back into
 * that overload, so nested schemas of any depth are converted. Example strings are parsed into
 * typed values according to the mapped value type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alvezo.Metadata;
using PluginLoader;
using ValueType = Alvezo.Metadata.ValueType;

namespace MeldaTro.Api.Structures;

public static class ExtensionSchemaDtoExtenisons
{
    /// <summary>
    /// An unset oneof falls to the default arm and throws NotSupportedException.
    /// </summary>
    public static ISchema MapFromDto(this SchemaDto proto) =>
        proto.KindCase switch
        {
            SchemaDto.KindOneofCase.Value      => MapValueSchemaFromDto(proto.Value),
            SchemaDto.KindOneofCase.EnumSchema => MapEnumSchemaFromDto(proto.EnumSchema),
            SchemaDto.KindOneofCase.List       => MapListSchemaFromDto(proto.List),
            SchemaDto.KindOneofCase.Group      => MapGroupSchemaFromDto(proto.Group),
            _ => throw new NotSupportedException($"Unsupported schema kind: {proto.KindCase}")
        };

    /// <summary>
    /// Property keys are kept as they are, and each value goes through the SchemaDto overload.
    /// </summary>
    public static ExtensionSchema MapFromDto(this ExtensionSchemaDto proto) =>
        new()
        {
            Description = proto.Description,
            IsEvent = proto.IsEvent,
            Properties = proto.Properties.ToDictionary(kv => kv.Key, kv => kv.Value.MapFromDto())
        };

    /// <summary>
    /// The DTO type is mapped twice, once for Type and once to choose how ExampleString is parsed;
    /// both calls give the same ValueType.
    /// </summary>
    private static ValueSchema MapValueSchemaFromDto(this ValueSchemaDto proto) =>
        new()
        {
            Description = proto.Description,
            Type = MapValueTypeFromDto(proto.Type),
            Example = ConvertExample(proto.ExampleString, proto.Type.MapValueTypeFromDto())
        };

    /// <summary>
    /// Values becomes a HashSet, so repeated enum values collapse to one.
    /// </summary>
    private static EnumSchema MapEnumSchemaFromDto(this EnumSchemaDto proto) =>
        new()
        {
            Description = proto.Description,
            Type = MapValueTypeFromDto(proto.Type),
            Example = ConvertExample(proto.ExampleString, proto.Type.MapValueTypeFromDto()),
            Values = proto.Values.ToHashSet(),
            IsOpen = proto.IsOpen
        };

    private static ListSchema MapListSchemaFromDto(this ListSchemaDto proto) =>
        new()
        {
            Description = proto.Description,
            Element = proto.Element.MapFromDto()
        };

    private static GroupSchema MapGroupSchemaFromDto(this GroupSchemaDto proto) =>
        new()
        {
            Description = proto.Description,
            Properties = proto.Properties.ToDictionary(kv => kv.Key, kv => kv.Value.MapFromDto())
        };

    /// <summary>
    /// A DTO type with no arm here, such as Variant, throws ArgumentOutOfRangeException.
    /// </summary>
    private static ValueType MapValueTypeFromDto(this ValueTypeDto dtoType) =>
        dtoType switch
        {
            ValueTypeDto.Bool   => ValueType.Bool,
            ValueTypeDto.Int    => ValueType.Int,
            ValueTypeDto.Float  => ValueType.Float,
            ValueTypeDto.String => ValueType.String,
            ValueTypeDto.Uuid => ValueType.UUId,
            _                   => throw new ArgumentOutOfRangeException()
        };

    /// <summary>
    /// Bad text never throws here; a failed parse gives a fallback. For example, Int with "abc"
    /// gives 0, and UUId with a null example gives Guid.Empty.
    /// </summary>
    private static object? ConvertExample(string? example, ValueType type)
    {
        switch (type)
        {
            default:
                return example;
            case ValueType.Bool:
                return bool.TryParse(example, out var b) && b;
            case ValueType.Int:
                return int.TryParse(example, out var i)
                    ? i
                    : 0;
            case ValueType.Float:
                // Float parsing uses the invariant culture, so "1.5" gives 1.5f whatever the
                // machine's locale.
                return float.TryParse(example, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)
                    ? f
                    : 0.0f;
            case ValueType.String:
                return example;
            case ValueType.UUId:
                return Guid.TryParse(example, out var g)
                    ? g
                    : Guid.Empty;
        }
    }
}
