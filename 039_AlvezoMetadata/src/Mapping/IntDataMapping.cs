using System;

namespace Alvezo.Metadata.Mapping;

/// <summary>
/// Integer nodes are read through a float, so values beyond 2^24 may lose precision.
/// </summary>
internal class IntDataMapping<TOutput> : IDataMapping
    where TOutput : struct
{
    private const string Int = "int";
    public string Key => Int;

    public static readonly IntDataMapping<TOutput> Instance = new();

    public object? FromDataNode(DataNode node)
    {
        float value = node switch
        {
            DataNode.Int i => (float)i.Value,
            DataNode.Float f => (float)f.Value,
            _ => 0f
        };
        // Throws OverflowException when the value falls outside TOutput's range, e.g. 300 into
        // byte.
        return Convert.ChangeType(value, typeof(TOutput));
    }

    public DataNode? ToDataNode(object obj)
    {
        if (obj is TOutput)
        {
            // Returns null for values of another type than TOutput.
            return new DataNode.Int(Convert.ToInt32(obj));
        }
        return null;
    }
}
