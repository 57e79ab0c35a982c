using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using PluginLoader;
using PluginLoader.Plugins;
using PluginLoader.MeldaTro;
using MeldaTro.Api.Constants;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// IPluginRuntime contains all available methods a plugin can implement and register as callbacks
/// to the remote server. Currently there is a RemotePlugin and a MockLogPlugin implementation.
/// </summary>
public partial interface IRemotePlugin : IBaseModule
{
    /// <summary>
    ///  This method is used for each module (child and parent modules) to send a command to a station.
    ///  The method be called by a timeout, which means, the command will be logged with <see cref="SessionLogger"/>.
    /// </summary>
    /// <param name="command">The command, which should be sent to the station</param>
    /// <param name="source">Module which is sending the command. One plugin can have multiple modules.</param>
    /// <returns>One of the status the station is providing.</returns>
    Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper command, PluginModuleModuleAuthor source);

    /// <summary>
    /// Sends the command without waiting for a reply, unlike SendCommandAsync.
    /// </summary>
    void PushCommand(PluginCommandWrapper command, PluginModuleModuleAuthor source);
}
