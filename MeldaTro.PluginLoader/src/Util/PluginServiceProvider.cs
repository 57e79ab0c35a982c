/*
 * Layers a plugin's own service container over the loader's. Lookups try the plugin container
 * first and fall back to the loader's, and scopes are created in both and combined the same way.
 * Requests for IServiceScopeFactory return the combined provider itself, so scopes created through
 * it stay layered.
 */
using Microsoft.Extensions.DependencyInjection;

namespace MeldaTro.PluginLoader.Util;

public class PluginServiceProvider : IServiceProvider
{
    private class Scope(IServiceScope loaderScope, IServiceScope pluginScope) : IServiceScope
    {
        public IServiceProvider ServiceProvider { get; } = new CombinedProvider(loaderScope.ServiceProvider, pluginScope.ServiceProvider);


        public void Dispose()
        {
            // Disposed in reverse order of creation: the plugin scope first, then the loader
            // scope.
            pluginScope.Dispose();
            loaderScope.Dispose();
        }
    }

    private class CombinedProvider(IServiceProvider loaderServices, IServiceProvider pluginServices)
        : IServiceProvider, IServiceScopeFactory
    {
        public object? GetService(Type serviceType)
        {
            if (serviceType == typeof(IServiceScopeFactory))
            {
                return this;
            }

            return pluginServices.GetService(serviceType) ??
                   loaderServices.GetService(serviceType);
        }

        public IServiceScope CreateScope()
        {
            return new Scope(loaderServices.CreateScope(), pluginServices.CreateScope());
        }
    }

    private readonly CombinedProvider _provider;

    public PluginServiceProvider(IServiceProvider loaderServices, IServiceProvider pluginServices)
    {
        _provider = new CombinedProvider(loaderServices, pluginServices);
    }

    public object? GetService(Type serviceType)
    {
        return _provider.GetService(serviceType);
    }
}
