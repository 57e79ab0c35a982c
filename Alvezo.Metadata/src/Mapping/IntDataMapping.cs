using System;

namespace Alvezo.Metadata.Mapping;

/// <summary>
/// Integer and float nodes are read through a double, which holds every int exactly.
/// </summary>
internal class IntDataMapping<TOutput> : IDataMapping
    where TOutput : struct
{
    private const string Int = "int";
    public string Key => Int;

    public static readonly IntDataMapping<TOutput> Instance = new();

    public object? FromDataNode(DataNode node)
    {
        double value = node switch
        {
            DataNode.Int i => i.Value,
            DataNode.Float f => f.Value,
            _ => 0d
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
