namespace Alvezo.Metadata.Mapping;

/// <summary>
/// Maps DateTime values to DateTime nodes; anything else converts to null both ways.
/// </summary>
public class DateTimeDataMapping : IDataMapping
{
    public string Key => "dateTime";

    public static readonly DateTimeDataMapping Instance = new();

    public object? FromDataNode(DataNode node) => node is DataNode.DateTime d ? d.Value : null;

    public DataNode? ToDataNode(object? obj) => obj is DateTime d ? new DataNode.DateTime(d) : null;
}

/// <summary>
/// Maps DateTimeOffset values to DateTimeOffset nodes; anything else converts to null both ways.
/// </summary>
public class DateTimeOffsetDataMapping : IDataMapping
{
    public string Key => "dateTimeOffset";

    public static readonly DateTimeOffsetDataMapping Instance = new();

    public object? FromDataNode(DataNode node) => node is DataNode.DateTimeOffset d ? d.Value : null;

    public DataNode? ToDataNode(object? obj) => obj is DateTimeOffset d ? new DataNode.DateTimeOffset(d) : null;
}
