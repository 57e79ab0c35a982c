namespace MeldaTro.Api.Enums;

public enum ClientState
{
    /// <summary>
    /// Initial state, and the state after an explicit disconnect.
    /// </summary>
    Disconnected = 0,
    /// <summary>
    /// Connected but capabilities not registered yet
    /// </summary>
    Connected = 1,
    /// <summary>
    /// Connected and capabilities registered
    /// </summary>
    Registered = 2,
    /// <summary>
    /// Heartbeat failed or connection interrupted, reconnect expected.
    /// </summary>
    WaitingForReconnect = 3
}
