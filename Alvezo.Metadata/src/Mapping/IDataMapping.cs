/*
 * Declares two-way conversion between objects and DataNode values, labelled by a string key, where
 * either direction may return null.
 */
namespace Alvezo.Metadata.Mapping;

public interface IDataMapping
{
    string Key { get; }
    
    object? FromDataNode(DataNode node);

    DataNode? ToDataNode(object? obj);
}
