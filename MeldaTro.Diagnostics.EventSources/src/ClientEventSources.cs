using System.Diagnostics.Tracing;
using System;

namespace MeldaTro.Diagnostics
{
    /// <summary>
    /// Traffic between the gateway and its plugin loaders (MeldaTro.Grpc CommandServiceDispatcher, RemotePluginGateway PluginLoaderClient and
    /// PluginGateway). Event ids passed to WriteEvent match each method's [Event] id and parameter order.
    /// </summary>
    [EventSource(Name = "MeldaTro.ClientIo")]
    public class ClientIoEventSource : EventSource
    {
        public static readonly ClientIoEventSource Log = new ClientIoEventSource();

        [Event(1)] public void ClientConnected(Guid clientId, string name) => WriteEvent(1, clientId, name);
        [Event(2)] public void ClientDisonnected(Guid clientId) => WriteEvent(2, clientId);
        [Event(3)] public void ReceiveCommand(Guid clientId, uint messageId, string commandType) => WriteEvent(3, clientId, messageId, commandType);
        [Event(4)] public void SendCommandResult(Guid clientId, uint messageId, bool success) => WriteEvent(4, clientId, messageId, success);
        [Event(5)] public void SendCommand(Guid clientId, Guid pluginId, uint messageId, string commandType, string command) => WriteEvent(5, clientId, pluginId, messageId, commandType, command);
        [Event(6)] public void ReceiveCommandResult(Guid clientId, uint messageId, bool success) => WriteEvent(6, clientId, messageId, success);
        [Event(7)] public void ReceiveUnknownCommandResult(Guid clientId, uint messageId) => WriteEvent(7, clientId, messageId);
        [Event(8)] public void CommandResponseWaitCancelled(Guid clientId, uint messageId) => WriteEvent(8, clientId, messageId);
        [Event(9)] public void ReceiveImage(Guid clientId, Guid pluginId) => WriteEvent(9, clientId, pluginId);
        [Event(10)] public void StartCreatePluginInstance(Guid clientId, Guid pluginId, string pluginName) => WriteEvent(10, clientId, pluginId, pluginName);
        [Event(11)] public void EndCreatePluginInstance(Guid clientId, Guid pluginId, bool success) => WriteEvent(11, clientId, pluginId, success);
        [Event(12)] public void StartRemovePluginInstance(Guid clientId, Guid pluginId) => WriteEvent(12, clientId, pluginId);
        [Event(13)] public void EndRemovePluginInstance(Guid clientId, Guid pluginId, bool success) => WriteEvent(13, clientId, pluginId, success);
    }
}

namespace MeldaTro.Diagnostics.EventSources
{
    /// <summary>The loader's metadata queue towards the gateway (MeldaTro.Grpc GRPCClient).</summary>
    [EventSource(Name = "MeldaTro.ClientMetadata")]
    public class ClientMetadataEventSource : EventSource
    {
        public static readonly ClientMetadataEventSource Log = new ClientMetadataEventSource();

        [Event(1)] public void MessageDropped() => WriteEvent(1);
        [Event(2)] public void QueueOverload(int droppedMessages) => WriteEvent(2, droppedMessages);
    }
}
