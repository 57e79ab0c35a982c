/*
 * Maps int and float data nodes onto the numeric type TOutput, widening int nodes to float on the
 * way in, and writes TOutput values back as float nodes.
 */
using System;

namespace Alvezo.Metadata.Mapping;

public class FloatDataMapping<TOutput> : IDataMapping
    where TOutput : struct
{
    private const string Float = "float";
    public string Key => Float;

    public static readonly FloatDataMapping<TOutput> Instance = new();

    public object? FromDataNode(DataNode node)
    {
        float value = node switch
        {
            DataNode.Int i => (float)i.Value,
            DataNode.Float f => f.Value,
            _ => 0f
        };
        return Convert.ChangeType(value, typeof(TOutput));
    }

    public DataNode? ToDataNode(object obj)
    {
        // Values of any other type give null.
        if (obj is TOutput)
        {
            return new DataNode.Float(Convert.ToSingle(obj));
        }
        return null;
    }
}
