/*
 * Converts enum values to and from data nodes. Integer or string nodes are read, and the
 * underlying integer is written.
 */
using System;

namespace Alvezo.Metadata.Mapping;

public class EnumDataMapping(Type enumType) : IDataMapping
{
    private Type _enumType = enumType;

    public string Key { get; } = Util.GetMetadataKeyOfType(enumType);

    public object? FromDataNode(DataNode node) => node switch
    {
        DataNode.Int i => Enum.ToObject(_enumType, i.Value),
        DataNode.String s when Enum.TryParse(_enumType, s.Value, out var value) => value,
        _ => null
    };

    public DataNode ToDataNode(object obj) => new DataNode.Int((int)Convert.ChangeType(obj, typeof(int)));
}
