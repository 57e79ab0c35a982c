/*
 * Wrapper types for OneOf result cases. All<T> and Some<T> wrap a read-only collection, while
 * One<T> and None<T> wrap a single item.
 */
namespace RemotePluginGateway.API.Util;

public class All<T>(IReadOnlyCollection<T> items)
{
    /// <summary>
    /// Returns the wrapped instance itself when it is already a List&lt;T&gt;, so changes through
    /// the result reach the wrapped items; otherwise it copies into a new list. Some&lt;T&gt;
    /// inherits this conversion.
    /// </summary>
    public static implicit operator List<T>(All<T> all)
    {
        return all.Items is List<T> list ? list : all.Items.ToList();
    }

    public IReadOnlyCollection<T> Items { get; } = items;
}

public class Some<T>(IReadOnlyCollection<T> items) : All<T>(items);

public class One<T>(T item)
{
    public T Item { get; } = item;
}

public class None<T>(T item) : One<T>(item);
