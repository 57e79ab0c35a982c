/*
 * Builds modules for one plugin instance. The constructor takes the plugin from PluginLifetime, so
 * it only works after CreateRemotePluginInstance has stored the bare plugin there. It also
 * requires that plugin to implement IRemotePluginPreInit, whose send and push handlers every
 * created module receives.
 */
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader.Util;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace MeldaTro.PluginLoader.Services;

internal class ModuleFactory : IModuleFactory
{
    private readonly IRemotePlugin _plugin;
    private readonly IRemotePluginPreInit _pluginPreInit;

    public ModuleFactory(PluginLifetime lifetime)
    {
        _plugin = lifetime.GetPlugin();
        if (_plugin is not IRemotePluginPreInit pluginPreInit)
        {
            throw new ArgumentException("Plugin does not implement IRemotePluginPreInit", nameof(lifetime));
        }

        _pluginPreInit = pluginPreInit;
    }

    /// <summary>
    /// Builds the module with its owner plugin, a logger and the plugin's command handlers, then
    /// links the submodules the plugin already holds.
    /// </summary>
    public IBaseModule CreateModule(Type implementation, Guid moduleId, IEnumerable<Guid> subModules)
    {
        var module = ModuleActivator.CreateInstance(implementation, new ModuleActivator.PopulateParams
        {
            plugin = _plugin,
            moduleId = moduleId,
            logger = _plugin.Services.GetRequiredService<ILoggerFactory>().CreateLogger(implementation),
            sendDel = _pluginPreInit.SendCommandHandler,
            pushDel = _pluginPreInit.PushCommandHandler
        });
        // Submodule ids that the plugin does not resolve to an IBaseModule, null included, are
        // dropped without error.
        module.LinkSubModules(subModules.Select(_plugin.GetModule).OfType<IBaseModule>().ToList());
        return module;
    }
}
