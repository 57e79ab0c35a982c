using MeldaTro.Api.Interfaces;

namespace MeldaTro.PluginLoader.Services;

internal class ModuleFactory : IModuleFactory
{
    private readonly IRemotePlugin _plugin;
    private readonly IRemotePluginPreInit _pluginPreInit;

    /// <summary>
    /// Only resolvable after CreateRemotePluginInstance has set lifetime.Plugin; earlier it throws
    /// InvalidOperationException.
    /// </summary>
    public ModuleFactory(PluginLifetime lifetime)
    {
        _plugin = lifetime.GetPlugin();
        if (_plugin is not IRemotePluginPreInit pluginPreInit)
        {
            throw new ArgumentException("Plugin does not implement IRemotePluginPreInit", nameof(lifetime));
        }

        _pluginPreInit = pluginPreInit;
    }
}
