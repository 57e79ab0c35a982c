using System;
using System.Threading.Tasks;
using PluginLoader;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Common interface to contain the TaskScheduler related methods for each module, so for RealModuleProvider and MockModuleProvider.
/// </summary>
public interface ICommandScheduler
{
    /// <summary>
    /// This method is used by the module to send commands to the server. It has a timeout. The command will be sent in the queue and will be called if
    /// the module is waiting for a response. If gRPC receives a response it will bring back into the chain. On timeout the station sends
    /// back a "ServerNoData" return type which will then be caught in the module, which has requested the commmand.
    /// </summary>
    /// <param name="command">The command to be sent, see SendCommand for more details.</param>
    /// <param name="grpcMessageTimeout">The timeout to be used for the send command, prescribed in the TimeConstants class. </param>
    /// <returns> PluginCommandReturnValue </returns>
    [Obsolete("Use IPluginLoaderClient.SendCommandAsync instead")]
    Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command, TimeSpan grpcMessageTimeout);
}
