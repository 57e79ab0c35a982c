namespace Alvezo.Metadata.Mapping;

/// <summary>
/// Maps bool values to bool nodes; anything else converts to null both ways.
/// </summary>
public class BoolDataMapping : IDataMapping
{
    public string Key => "bool";

    public static readonly BoolDataMapping Instance = new();

    public object? FromDataNode(DataNode node) => node is DataNode.Bool b ? b.Value : null;

    public DataNode? ToDataNode(object? obj) => obj is bool b ? new DataNode.Bool(b) : null;
}
