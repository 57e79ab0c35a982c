namespace Alvezo.Metadata;

/// <summary>
/// Describes a group node: one schema per named child.
/// </summary>
public class GroupSchema : ISchema
{
    public string Description { get; set; } = string.Empty;

    public Dictionary<string, ISchema> Properties { get; set; } = new();
}

/// <summary>
/// A top-level extension (a named child of a metadata frame); events are sent as event frames.
/// </summary>
public class ExtensionSchema : GroupSchema
{
    public bool IsEvent { get; set; }
}

public class ListSchema : ISchema
{
    public string Description { get; set; } = string.Empty;

    public ISchema Element { get; set; } = null!;
}

public class ValueSchema : ISchema
{
    public string Description { get; set; } = string.Empty;

    public ValueType Type { get; set; }

    public object? Example { get; set; }

    public static ValueSchema Bool(string description, bool? example = null) => new() { Description = description, Type = ValueType.Bool, Example = example };

    public static ValueSchema Int(string description, int? example = null) => new() { Description = description, Type = ValueType.Int, Example = example };

    public static ValueSchema Float(string description, float? example = null) => new() { Description = description, Type = ValueType.Float, Example = example };

    public static ValueSchema String(string description, string? example = null) => new() { Description = description, Type = ValueType.String, Example = example };

    public static ValueSchema Uuid(string description, string? example = null) => new() { Description = description, Type = ValueType.Uuid, Example = example is null ? null : Guid.Parse(example) };

    public static EnumSchema StringEnum(string description, string example, IEnumerable<string> values, bool isOpen = false) =>
        new() { Description = description, Type = ValueType.String, Example = example, Values = values.ToHashSet(), IsOpen = isOpen };
}

/// <summary>
/// A value limited to the listed values; an open enum also accepts others.
/// </summary>
public class EnumSchema : ValueSchema
{
    public HashSet<string> Values { get; set; } = new();

    public bool IsOpen { get; set; }
}
