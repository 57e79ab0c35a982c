/*
 * Maps .NET strings to and from DataNode.String nodes under the fixed key "string". Any other node
 * or object returns null. The class holds no state, so callers can use the one shared Instance.
 */
namespace Alvezo.Metadata.Mapping;

public class StringDataMapping : IDataMapping
{
    private const string String = "string";
    public string Key => String;

    public object? FromDataNode(DataNode node)
    {
        if (node is DataNode.String stringNode)
        {
            return stringNode.Value;
        }

        return null;
    }

    public DataNode? ToDataNode(object? obj)
    {
        if (obj is string str)
        {
            return new DataNode.String(str);
        }

        return null;
    }

    public static readonly StringDataMapping Instance = new StringDataMapping();
}
