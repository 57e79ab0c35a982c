namespace Alvezo.Metadata;

public enum ValueType
{
    Bool,
    Int,
    Float,
    String,
    Uuid
}
