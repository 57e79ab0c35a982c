/*
 * Declares settable dependencies given to a plugin before it starts: services, logger, id, info,
 * optional settings, and two delegates for sending command wrappers.
 */
using Microsoft.Extensions.Logging;
using PluginLoader.Plugins;
using Models.PluginLoader;

namespace MeldaTro.Api.Interfaces;

/// <summary>
/// Unlike PushCommandDelegate, awaiting this yields a return value for the command.
/// </summary>
public delegate Task<PluginLoader.PluginCommandReturnValue> SendCommandDelegate(PluginLoader.PluginCommandWrapper wrapper);
public delegate Task PushCommandDelegate(PluginLoader.PluginCommandWrapper wrapper);

public interface IRemotePluginPreInit
{
    IServiceProvider Services { get; set; }

    SendCommandDelegate SendCommandHandler { get; set; }
    
    PushCommandDelegate PushCommandHandler { get; set; }

    ILogger Logger { get; set; }

    Guid InstanceId { get; set; }

    RemotePluginInfo PluginInfo { get; set; }
    
    IBasePluginSettings? PluginSettings { get; set; }
}
