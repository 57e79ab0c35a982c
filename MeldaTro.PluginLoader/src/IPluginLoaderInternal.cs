using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Extensions.FileProviders;
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader.Models;

namespace MeldaTro.PluginLoader;

/// <summary>
/// Internal accessor for a loaded plugin's assembly, services and configuration.
/// </summary>
internal interface IPluginLoaderInternal
{
    /// <summary>Returns the loaded plugin assembly.</summary>
    Assembly GetPluginAssembly();

    /// <summary>
    /// Returns the file provider for the plugin's public files.
    /// </summary>
    IFileProvider GetPublicFileProvider();

    /// <summary>Returns the cache configuration for the given path.</summary>
    CacheConfiguration GetCacheConfiguration(string path);

    /// <summary>Returns all discovered plugin providers.</summary>
    IEnumerable<IPluginProvider> GetPluginProviders();

    /// <summary>Returns the DI container of the loaded plugin assembly.</summary>
    IServiceProvider GetPluginServiceProvider();
}
