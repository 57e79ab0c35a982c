namespace Models;

/// <summary>Guid conversions of the generated Uuid (models/primitives.proto), used wherever the code hands Guids to messages.</summary>
public partial class Uuid
{
    public Uuid(Guid value) : this() => Value = value.ToString("D");

    public Guid GetValue() => Guid.TryParse(Value, out var guid) ? guid : Guid.Empty;

    public static implicit operator Uuid(Guid value) => new(value);

    public static implicit operator Guid(Uuid? value) => value?.GetValue() ?? Guid.Empty;
}

/// <summary>A .NET type carried by its full name; it resolves against the assemblies loaded in the process.</summary>
public partial class NetType
{
    public static implicit operator NetType(Type type) => new() { FullName = type.FullName ?? string.Empty };

    public static implicit operator Type?(NetType? type) => string.IsNullOrEmpty(type?.FullName)
        ? null
        : AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(type.FullName)).FirstOrDefault(t => t != null);
}

/// <summary>System.Version to the generated Version (models/primitives.proto).</summary>
public partial class Version
{
    public static implicit operator Version(System.Version version) => new()
    {
        Major = version.Major,
        Minor = version.Minor,
        Patch = version.Build,
        Display = version.ToString()
    };
}
