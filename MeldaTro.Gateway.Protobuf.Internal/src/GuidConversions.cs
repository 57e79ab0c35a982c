namespace MeldaTro.Gateway.Protobuf;

/// <summary>System.Guid conversions of the generated gateway Guid (Types.proto).</summary>
public partial class Guid
{
    public Guid(System.Guid value) : this() => Value = value.ToString("D");

    public System.Guid GetValue() => System.Guid.TryParse(Value, out var guid) ? guid : System.Guid.Empty;

    public static implicit operator Guid(System.Guid value) => new(value);

    public static implicit operator System.Guid(Guid? value) => value?.GetValue() ?? System.Guid.Empty;
}
