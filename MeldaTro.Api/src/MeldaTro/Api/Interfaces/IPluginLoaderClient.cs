using Grpc.Core;
using PluginLoader;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// One server-side connection to a remote plugin loader, driven by three streaming loops: commands,
/// images and metadata.
/// </summary>
public interface IPluginLoaderClient
{
    /// <summary>
    /// Gets a CancellationToken that can be used by clients to observe and respond to connection 
    /// termination events within the Grpc connection.
    /// </summary>
    /// <returns>The CancellationToken provided by the Grpc connection.</returns>
    CancellationToken GetDisconnectedCancellationToken { get; }

    /// <summary>
    /// Occurs when the remote client disconnects from the server.
    /// </summary>
    /// <remarks>Subscribe to this event to perform cleanup or notification actions when the client closes
    /// its connection. This event may be raised on a background thread; ensure that event handlers are thread-safe
    /// when updating user interface elements or shared resources.</remarks>
    event ClientDisconnectedEventHandler? Disconnected;

    /// <summary>
    /// Gets the unique identifier associated with this instance.
    /// </summary>
    Guid Id { get; }

    /// <summary>
    /// Gets the registration parameters used to configure the object.
    /// </summary>
    RegisterParameters Parameters { get; }

    /// <summary>
    /// Invoked when a client establishes a connection to this instance.
    /// </summary>
    /// <returns>true if the connection was successfully accepted; otherwise, false.</returns>
    bool OnConnect();

    /// <summary>
    /// This method is run before we send back a response for the registration
    /// </summary>
    void OnRegister();

    /// <summary>
    /// Ends the connection from the server side.
    /// </summary>
    void Disconnect();
    
    Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command, CancellationToken cancellation);

    /// <summary>
    /// Unlike SendCommandAsync, the reply must pass validateResponse; what happens when it fails is
    /// left to the implementation.
    /// </summary>
    Task<PluginCommandReturnValue> SendCommandRequireSequenceAsync(PluginCommandWrapper command, Func<PluginCommandReturnValue, bool> validateResponse, CancellationToken cancellation);

    /// <summary>
    /// Commands go out on outCommandStream and replies come back on returnValueStream, so this loop
    /// has to be running before SendCommandAsync can get an answer.
    /// </summary>
    Task StartCommandLoop(IAsyncStreamWriter<PluginCommandWrapper> outCommandStream, IAsyncStreamReader<PluginCommandReturnValue> returnValueStream,
        CancellationToken cancellationToken);
    
    /// <summary>
    /// Images and metadata only flow from the plugin to the server, so these loops take a reader
    /// and no writer.
    /// </summary>
    Task StartImageLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellation);

    Task StartMetadataLoop(IAsyncStreamReader<PluginCommandWrapper> requestStream, CancellationToken cancellation);
}
