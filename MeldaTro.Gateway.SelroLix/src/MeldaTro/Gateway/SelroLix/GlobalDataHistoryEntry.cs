/*
 * History entry that records the UTC time it was created.
 */
using RemotePluginGateway.API.Service;

namespace MeldaTro.Gateway.SelroLix
{
    public class GlobalDataHistoryEntry : IHistoryEntry
    {
        public DateTimeOffset Time { get; } = DateTimeOffset.UtcNow;
    }
}
