using System.Collections;

namespace Alvezo.Metadata.Mapping;

/// <summary>
/// Maps a collection to a list node, element by element through the element mapping; elements
/// that map to null are left out. Reading back gives a List of the element type.
/// </summary>
public class CollectionDataMapping(Type elementType, IDataMapping elementMapping) : IDataMapping
{
    public string Key => "list";

    public object? FromDataNode(DataNode node)
    {
        if (node is not DataNode.List list)
            return null;

        var result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType))!;
        foreach (var element in list.Elements)
            result.Add(elementMapping.FromDataNode(element));
        return result;
    }

    public DataNode? ToDataNode(object? obj)
    {
        if (obj is not IEnumerable items)
            return null;

        var builder = DataNode.CreateList();
        foreach (var item in items)
        {
            if (item is not null && elementMapping.ToDataNode(item) is { } node)
                builder.Add(node);
        }
        return builder.Build();
    }
}
