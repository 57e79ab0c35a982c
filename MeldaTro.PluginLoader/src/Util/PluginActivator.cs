/*
 * Creates a plugin instance in two phases. It allocates the object, fills IRemotePluginPreInit
 * members from PopulateParams and the plugin service provider, and hands the bare object to the
 * beforeInit callback. Only then does it run the constructor, with arguments resolved from that
 * same provider.
 */
using Microsoft.Extensions.Logging;
using Models.PluginLoader;
using MeldaTro.Api.Interfaces;

#pragma warning disable RS0030

namespace MeldaTro.PluginLoader.Util;

internal static class PluginActivator
{
    internal static IRemotePlugin CreateInstance(Type pluginType, IServiceProvider pluginServiceProvider,
        PopulateParams pop, Action<IRemotePlugin> beforeInit)
    {
        if (!pluginType.IsAssignableTo(typeof(IRemotePlugin)))
        {
            throw new ArgumentException("Type is not assignable to IRemotePlugin", nameof(pluginType));
        }

        // execute pre-initialization to inject services etc.
        var ctor = new DeferredInitializationContext(pluginServiceProvider, pluginType);
        if (ctor.GetUninitializedObject() is IRemotePluginPreInit preInit)
        {
            PopulatePluginInstancePreInit(pluginServiceProvider, preInit, pop);
        }

        // beforeInit runs for every plugin, including ones without IRemotePluginPreInit; the cast
        // holds because the type was checked against IRemotePlugin above.
        beforeInit((IRemotePlugin)ctor.GetUninitializedObject());
        return ctor.Initialize() as IRemotePlugin;
    }

    internal static void PopulatePluginInstancePreInit(IServiceProvider services, IRemotePluginPreInit preInit,
        PopulateParams pop)
    {
        // The plugin receives the scoped provider it was built from, so its own service lookups
        // stay within that scope.
        preInit.Services = services;
        preInit.InstanceId = pop.instanceId;
        preInit.PluginSettings = pop.pluginSettings;
        preInit.PluginInfo = pop.info;
        preInit.Logger = pop.pluginLogger;
        preInit.SendCommandHandler = pop.sendDel;
        preInit.PushCommandHandler = pop.pushDel;
    }

    public ref struct PopulateParams
    {
        public IPluginLoaderInternal loader;
        public IPluginProvider provider;
        public Guid instanceId;
        public IBasePluginSettings pluginSettings;
        public RemotePluginInfo info;
        public ILogger pluginLogger;
        public SendCommandDelegate sendDel;
        public PushCommandDelegate pushDel;
    }
}
