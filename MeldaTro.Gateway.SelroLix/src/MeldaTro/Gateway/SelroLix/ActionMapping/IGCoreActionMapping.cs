/*
 * A mapping builds a context from an event's data group; that context checks its condition and
 * produces an action string asynchronously.
 */
using Group = Alvezo.Metadata.DataNode.Group;

namespace MeldaTro.Gateway.SelroLix.ActionMapping;

public interface IGCoreActionMapping
{
    IGCoreActionMappingContext CreateContext(Group data);
}

public interface IGCoreActionMappingContext
{
    bool ConditionMatches();
    Task<string> MapToActionStringAsync();
}
