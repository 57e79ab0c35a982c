/*
 * Finds plugin.json manifests under the plugin directory, keeps one ManifestPluginLoader per
 * manifest path, and serves the combined plugin providers to callers. Discovery runs lazily on the
 * first provider request, under a lock on the loaded-plugin map. CreateRemotePluginInstance picks
 * a provider by factory type name, opens a service scope from that plugin's loader, merges
 * configuration into default settings and builds the plugin through PluginActivator, handing the
 * scope to PluginLifetime. The remaining members read identity and server settings from
 * ApplicationOptions and serve public files from whichever loaded plugin has them.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.FileSystemGlobbing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Models.PluginLoader;
using PluginLoader;
using MeldaTro.Api;
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader.Options;
using MeldaTro.PluginLoader.Services;
using MeldaTro.PluginLoader.Util;

namespace MeldaTro.PluginLoader;

using MeldaTro.Api;
using MeldaTro.Api.Interfaces;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System.Runtime.Loader;
using Microsoft.Extensions.Options;
using MeldaTro.PluginLoader.Options;
using MeldaTro.PluginLoader.Util;

public class RemotePluginLoader : IPluginLoader
{
    private readonly IOptions<ApplicationOptions> _options;
    private readonly ILogger<RemotePluginLoader> _logger;
    private readonly ILoggerFactory _loggerFactory;
    private readonly IServiceProvider _services;

    /// <summary>
    /// Keyed by the manifest's full path, case-insensitively, so each manifest is loaded once; the
    /// map is also the lock object for discovery.
    /// </summary>
    internal readonly Dictionary<string, IPluginLoaderInternal> _loadedPlugins =
        new Dictionary<string, IPluginLoaderInternal>(StringComparer.OrdinalIgnoreCase);

    public RemotePluginLoader(
        IServiceProvider services,
        IOptions<ApplicationOptions> options,
        ILogger<RemotePluginLoader> logger,
        ILoggerFactory loggerFactory
    )
    {
        _services = services;
        _options = options ?? throw new ArgumentNullException(nameof(options));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _loggerFactory = loggerFactory;
    }

    /// <summary>
    /// A relative or blank PluginPath is ignored rather than resolved, e.g. "plugins2" falls back
    /// to &lt;BaseDirectory&gt;/plugins.
    /// </summary>
    private string GetPluginPath()
    {
        // absolute path
        if (_options.Value?.PluginPath is { } path && !string.IsNullOrWhiteSpace(path) &&
            Path.IsPathFullyQualified(path))
        {
            return _options.Value.PluginPath;
        }

        // otherwise, default to the "plugins" directory in the base directory
        return Path.Join(AppDomain.CurrentDomain.BaseDirectory, "plugins");
    }

    private IEnumerable<string> EnumeratePluginManifests()
    {
        // Case-insensitive glob matching plugin.json at any depth, e.g. <root>/a/b/Plugin.JSON,
        // returned as full paths that become the _loadedPlugins keys.
        var matcher = new Microsoft.Extensions.FileSystemGlobbing.Matcher(StringComparison.OrdinalIgnoreCase);
        matcher.AddInclude("**/plugin.json");
        var path = GetPluginPath();
        return matcher.GetResultsInFullPath(path);
    }

    private IReadOnlyList<IPluginProvider> GetPluginProviders(bool forceRediscover = false)
    {
        lock (_loadedPlugins)
        {
            // Rediscovery only adds manifests not seen before; nothing here removes an entry.
            if (_loadedPlugins.Count == 0 || forceRediscover)
            {
                DiscoverPlugins();
            }

            // Materialized inside the lock so callers enumerate a snapshot rather than the live
            // map.
            return _loadedPlugins.Values.SelectMany(e => e.GetPluginProviders()).ToList().AsReadOnly();
        }
    }

    private void DiscoverPlugins()
    {
        _logger.LogInformation("Discovering plugins in directory: {path}", GetPluginPath());
        foreach (var manifest in EnumeratePluginManifests())
        {
            if (_loadedPlugins.ContainsKey(manifest)) continue;
            var loader = new ManifestPluginLoader(_services, _loggerFactory.CreateLogger<ManifestPluginLoader>(), manifest);
            // Providers are discovered before the entry is added, so a manifest whose discovery
            // throws is not recorded and the exception leaves the lock.
            loader.DiscoverPluginProviders();
            _loadedPlugins.Add(manifest, loader);
        }

        // Counts manifests (loaders), not providers.
        _logger.LogInformation("Found {count} plugins", _loadedPlugins.Count);
    }


    public IEnumerable<RemotePluginInfo> GetRemotePluginInfo()
    {
        return GetPluginProviders()
            .Select(x => x.GetPluginInfo())
            .ToList();
    }


    public IPluginProvider? GetPluginProvider(string pluginType)
    {
        // Case-sensitive display-name match; null when none matches, and SingleOrDefault throws if
        // two providers share the name.
        return GetPluginProviders()
            .SingleOrDefault(p => p.GetPluginInfo().DisplayName == pluginType);
    }

#pragma warning disable RS0030 // Only special types can be used
    public IRemotePlugin? CreateRemotePluginInstance(RemotePluginInfo info, Guid instanceId, IPluginConfig pluginConfig,
        SendCommandDelegate sendDel, PushCommandDelegate pushDel)
    {
        // find the plugin registration
        var (plugLoaderInternal, provider) = _loadedPlugins.Values.SelectMany(ld => ld.GetPluginProviders(), (ld, p) => new { ld, p })
            .Where(c => c.p.GetType().FullName == info.FactoryName)
            .Select(c => (c.ld, c.p))
            .FirstOrDefault();

        if (plugLoaderInternal == null || provider == null)
        {
            return null;
        }

        var type = provider.GetPluginType();
        var pluglogger = _loggerFactory.CreateLogger(type);
        // create a new scope for the plugin
        var scope = plugLoaderInternal.GetPluginServiceProvider().CreateScope();
        var pluginServiceProvider = scope.ServiceProvider;
        // merge the kv pairs from appSettings and plugin defaults
        var json = pluginConfig.GetPluginConfiguration();
        var pluginSettings = provider.GetPluginDefaultSettings();
        // A blank plugin configuration leaves the provider's default settings untouched.
        if (!string.IsNullOrWhiteSpace(json))
        {
            pluginSettings.MergeWithJson(json);
        }

        provider.GetFeedbackChannel();

        // Resolved from the new scope; giving it the scope lets DisposePluginServices release it.
        var lifetime = pluginServiceProvider.GetRequiredService<PluginLifetime>();
        lifetime.Scope = scope;

        // The callback stores the bare object in lifetime before its constructor runs, so services
        // built during construction, such as ModuleFactory, can already reach it through
        // GetPlugin.
        var plugin = PluginActivator.CreateInstance(type, pluginServiceProvider, new PluginActivator.PopulateParams
        {
            loader = plugLoaderInternal,
            provider = provider,
            instanceId = instanceId,
            pluginSettings = pluginSettings,
            info = info,
            pluginLogger = pluglogger,
            sendDel = sendDel,
            pushDel = pushDel
        }, uninitialized => lifetime.Plugin = uninitialized);

        if (plugin == null)
        {
            // Construction produced no plugin, so the scope opened above is released here.
            lifetime.DisposePluginServices();
            return null;
        }

        // Capabilities are initialized only after the constructor has finished.
        foreach (var capability in plugin.GetModuleCapabilities())
        {
            capability.Initialize();
        }

        return plugin;
    }
#pragma warning restore RS0030

    public IEnumerable<string> EnumeratePlugins()
    {
        return GetRemotePluginInfo().Select(x => x.DisplayName).ToList();
    }

    public Uri GetServerUrl()
    {
        var hostname = _options.Value?.Url;
        if (hostname is null || string.IsNullOrWhiteSpace(hostname))
        {
            return new Uri("https://127.0.0.1:15333");
        }

        try
        {
            var uri = new Uri(hostname);
            if (hostname != $"{uri.Scheme}://{uri.Host}:{uri.Port}")
            {
                _logger.LogWarning("Server URL {url} should be formatted as 'scheme://host:port'.", hostname);
            }

            return uri;
        }
        catch (Exception)
        {
            _logger.LogError("Failed to parse server URL: {url}", hostname);
            // An unparseable URL is logged and the parse exception is rethrown to the caller.
            throw;
        }
    }

    public Guid GetClientId()
    {
        // TryParse fails on null, so a missing ClientId throws as well.
        if (Guid.TryParse(_options.Value?.ClientId, out var clientId))
        {
            return clientId;
        }

        throw new InvalidOperationException("The ClientId provided in the appsettings must be a valid GUID.");
    }

    public string GetName()
    {
        var loaderName = _options.Value?.LoaderName;
        if (!string.IsNullOrEmpty(loaderName))
        {
            return loaderName;
        }

        // Without LoaderName, the name comes from the client id, as "Loader {guid}", so it throws
        // if ClientId is not a GUID.
        var clientId = GetClientId();
        return $"Loader {clientId}";
    }

    public GetPublicFileResult? GetPublicFile(string path)
    {
        // Loaders are tried in dictionary order, and the first one whose public file provider has
        // an existing file at the path wins.
        foreach (var internalLoader in _loadedPlugins.Values)
        {
            var file = internalLoader.GetPublicFileProvider().GetFileInfo(path);
            if (file is not null && file.Exists)
            {
                var cacheStrategy = internalLoader.GetCacheConfiguration(path);
                using var stream = file.CreateReadStream();
                // A file that yields no stream lets the search continue with the next loader.
                if (stream is null)
                {
                    continue;
                }

                return new GetPublicFileResult
                {
                    CacheStrategy = cacheStrategy.Strategy switch
                    {
                        _ => GetPublicFileResult.Types.CacheStrategy.None
                    },
                    CacheParams = System.Text.Json.JsonSerializer.Serialize(cacheStrategy.Properties),
                    Contents = Google.Protobuf.ByteString.FromStream(stream),
                };
            }
        }

        return null;
    }
}
