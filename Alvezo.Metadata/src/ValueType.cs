namespace Alvezo.Metadata;

public enum ValueType
{
    Bool,
    Int,
    Float,
    String,
    Uuid,
    Variant,
    DateTimeOffset,
    // Other names callers use for the same types
    Boolean = Bool,
    Int64 = Int,
    Double = Float,
    UUId = Uuid,
}
