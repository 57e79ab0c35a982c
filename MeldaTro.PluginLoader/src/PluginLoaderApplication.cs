using System;
using Microsoft.Extensions.DependencyInjection;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.PluginLoader;

/// <summary>
/// Implementation of IPluginLoaderApplication.
/// </summary>
internal class PluginLoaderApplication : IPluginLoaderApplication
{
    /// <summary>
    /// Constructs an instance of this class.
    /// </summary>
    /// <param name="services">Plugin service manager instance.</param>
    public PluginLoaderApplication(IServiceProvider services)
    {
        // The plugin's own container, not the loader's; Configure sees only services the plugin
        // registered plus the loader defaults.
        Services = services;
    }

    /// <summary>
    /// Gets the root service provider for this scope.
    /// </summary>
    public IServiceProvider Services { get; }
}
