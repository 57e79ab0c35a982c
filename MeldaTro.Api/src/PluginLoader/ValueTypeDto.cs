namespace PluginLoader;

#region Enums
/// <summary>Holder for enum ValueTypeDto.</summary>
/// <remarks>
/// See protobuf enum name ValueTypeDto for more documentation
/// </remarks>
public enum ValueTypeDto
{
    /// <summary>See protobuf enum value BOOL for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("BOOL")]
    Bool = 0,

    /// <summary>See protobuf enum value INT for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("INT")]
    Int = 1,

    /// <summary>See protobuf enum value FLOAT for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("FLOAT")]
    Float = 2,

    /// <summary>See protobuf enum value STRING for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("STRING")]
    String = 3,

    /// <summary>See protobuf enum value UUID for more documentation</summary>
    [Google.Protobuf.Reflection.OriginalNameAttribute("UUID")]
    Uuid = 4,

    // The value type MeldaTro.Lib.Onvif's ExtensionSchemaExtensions maps Alvezo.Metadata.ValueType.Variant to.
    [Google.Protobuf.Reflection.OriginalNameAttribute("VARIANT")]
    Variant = 5
}
#endregion
