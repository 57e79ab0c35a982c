/*
 * Carries one plugin instance and its service scope, so services resolved in that scope can reach
 * the plugin and the scope can be disposed together.
 */
namespace MeldaTro.PluginLoader.Services;

#pragma warning disable RS0030

using Microsoft.Extensions.DependencyInjection;
using MeldaTro.Api.Interfaces;

internal class PluginLifetime
{
    public IRemotePlugin Plugin { get; internal set; }
    public IServiceScope Scope { get; internal set; }

    public void DisposePluginServices()
    {
        Scope?.Dispose();
    }

    internal IRemotePlugin GetPlugin()
    {
        // Throws until the pre-construction callback in CreateRemotePluginInstance has set Plugin.
        return Plugin ?? throw new InvalidOperationException("No plugin set in PluginLifetime");
    }
}
