/*
 * Holds a history entry with a controller name and an action name, both set at construction and
 * read-only afterwards.
 */
namespace RemotePluginGateway.History;

internal class EndpointHistoryEntry : RemotePluginGateway.Controllers.History.HistoryEntryBase
{
    public string Controller { get; }
    public string Action { get; }

    public EndpointHistoryEntry(string controller, string action)
    {
        Controller = controller;
        Action = action;
    }
}
