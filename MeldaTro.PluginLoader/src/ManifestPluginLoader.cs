using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text.Json;
using Alvezo.Modules;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.FileProviders.Physical;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader.Models;
using MeldaTro.PluginLoader.Services;
using MeldaTro.PluginLoader.Util;

namespace MeldaTro.PluginLoader;

/// <summary>
/// A plugin loader that uses a manifest file to find, load, and bootstrap a plugin DLL assembly.
/// </summary>
public class ManifestPluginLoader : IPluginLoaderInternal
{
    /// <summary>
    /// The base directory of the manifest file. This is the root of the plugin "folder."
    /// </summary>
    private readonly string _baseDir;

    /// <summary>
    /// The full path to the manifest file.
    /// </summary>
    private readonly string _manifestFilePath;

    /// <summary>
    /// Lazy-loaded plugin manifest.
    /// </summary>
    private PluginManifest? _manifest;

    /// <summary>
    /// Lazy-loaded assembly load context.
    /// </summary>
    private AsmLoadContext? _loadContext;

    /// <summary>
    /// Lazy-loaded plugin assembly.
    /// </summary>
    private Assembly? _assembly;

    /// <summary>
    /// Logger instance that should be used by this plugin loader and all services that it constructs.
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// The loader application's service provider. Resolve services outside the plugin scope from here.
    /// </summary>
    private readonly IServiceProvider _loaderServices;

    /// <summary>
    /// Lazy-loaded service provider for the plugin's services.
    /// </summary>
    private IServiceProvider? _pluginServices;

    /// <summary>
    /// Lazy-loaded service provider for services that should be resolved by the plugin, but are actually offered by the loader.
    /// </summary>
    private PluginServiceProvider? _pluginServiceProvider;

    /// <summary>
    /// Instances of the plugin providers declared by the assembly of this plugin.
    /// </summary>
    /// <remarks>Discovered when <see cref="DiscoverPluginProviders"/> is called.</remarks>
    private List<IPluginProvider> _providers = new();

    /// <summary>
    /// Constructs an instance of this plugin loader.
    /// </summary>
    /// <param name="loaderServices">Service provider for loader services.</param>
    /// <param name="logger">Logger instance managed by the loading service.</param>
    /// <param name="manifestFile">Full path to a plugin manifest file.</param>
    /// <exception cref="ArgumentException">Invalid directory name provided; e.g., root drive.</exception>
    public ManifestPluginLoader(
        IServiceProvider loaderServices,
        ILogger<ManifestPluginLoader> logger,
        string manifestFile)
    {
        _loaderServices = loaderServices;
        _logger = logger;

        var finalFile = Path.GetFullPath(manifestFile);

        _baseDir = Path.GetDirectoryName(finalFile) ??
            throw new ArgumentException("Invalid path");

        _manifestFilePath = finalFile;
    }

    /// <summary>
    /// Only public, concrete classes assignable to IPluginProvider are instantiated. Any exception,
    /// including one from GetTypes or a missing parameterless constructor, is logged and swallowed,
    /// and _providers keeps its previous contents.
    /// </summary>
    public void DiscoverPluginProviders()
    {
        var providers = new List<IPluginProvider>();
        try
        {
            var asm = GetPluginAssembly();
            // GetTypes throws ReflectionTypeLoadException if any type's dependency cannot be
            // loaded, which aborts discovery for the whole assembly.
            var typesAsEnumerable = asm.GetTypes()
                .Where(t => t is { IsClass: true, IsAbstract: false } && t.IsPublic)
                .Where(t => t.IsAssignableTo(typeof(IPluginProvider)));
            var types = typesAsEnumerable.ToList().AsReadOnly();

            if (types.Any())
            {
                _logger.LogInformation("LOADED DLL: {name}", asm.FullName);
            }

            foreach (var type in types)
            {
                if (!string.IsNullOrEmpty(type.FullName))
                {
                    _logger.LogInformation("Found plugin provider: {name}", type.FullName);
                    if (asm.CreateInstance(type.FullName) is IPluginProvider factory)
                    {
                        providers.Add(factory);
                    }
                    else
                    {
                        _logger.LogError("Invalid plugin factory: {name}",
                            type.FullName);
                    }
                }
            }

            // Assigned only after every instance is created, so a failure part-way never leaves a
            // partial list.
            _providers = providers;
        }
        catch (Exception ex)
        {
            _logger.LogError("EXCEPTION LOADING DLL: {msg}", ex.Message);
        }
    }

    /// <summary>
    /// Gets the services provider for this plugin.
    /// </summary>
    private IServiceProvider GetPluginServices()
    {
        // Built once and cached. Providers must be discovered before the first call; otherwise the
        // cached container holds only the two defaults below.
        if (_pluginServices != null) return _pluginServices;

        var services = new ServiceCollection();

        services.AddScoped<IModuleFactory, ModuleFactory>();
        services.AddScoped<PluginLifetime>();

        foreach (var provider in _providers) provider.ConfigureServices(services);

        var pluginServices = services.BuildServiceProvider();

        var application = new PluginLoaderApplication(pluginServices);
        // Configure runs after the container is built, so providers can resolve anything they
        // registered in ConfigureServices.
        foreach (var provider in _providers) provider.Configure(application);

        _pluginServices = pluginServices;

        return pluginServices;
    }

    public IServiceProvider GetPluginServiceProvider()
    {
        if (_pluginServiceProvider is not null) return _pluginServiceProvider;

        var pluginServices = GetPluginServices();

        _pluginServiceProvider = new PluginServiceProvider(_loaderServices, pluginServices);

        return _pluginServiceProvider;
    }

    public Assembly GetPluginAssembly()
    {
        // The manifest is read and the load context created only on the first call; a missing
        // file, malformed JSON or a literal "null" manifest throws to the caller.
        if (_assembly != null) return _assembly;

        var content = File.ReadAllText(_manifestFilePath);
        _manifest = JsonSerializer.Deserialize<PluginManifest>(content, _manifestJsonSerializerOptions)
            ?? throw new Exception("Invalid plugin manifest: " + _manifestFilePath);

        // Resolve plugin assembly path.
        var asmPath = Path.GetFullPath(_manifest.Assembly, _baseDir);
        if (!File.Exists(asmPath))
            throw new FileNotFoundException("Plugin assembly file does not exist", asmPath);

        // Create AssemblyLoadContext from plugin assembly directory to get local assembly resolution.
        var asmBinDir = Path.GetDirectoryName(asmPath)!;
        // One load context per plugin, probing the directory of the main assembly, not the
        // manifest directory.
        _loadContext = new AsmLoadContext(_logger, this, asmBinDir);

        var asm = _loadContext.LoadFromAssemblyPath(asmPath);
        _assembly = asm;

        return asm;
    }

    private static readonly JsonSerializerOptions _manifestJsonSerializerOptions = new()
    {
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() }
    };

    /// <summary>
    /// Tried in this order for each runtime directory; the first existing file wins, whatever the
    /// platform.
    /// </summary>
    private static readonly string[] NativeLibraryExtensions = new string[] { ".dll", ".so", ".dylib" };

    /// <summary>
    /// _manifest is set before the assembly loads, so a failed load leaves _manifest set but
    /// _assembly null; both checks are needed.
    /// </summary>
    [MemberNotNull(nameof(_manifest), nameof(_assembly))]
    private void AssertLoaded()
    {
        if (_manifest == null || _assembly == null)
        {
            throw new InvalidOperationException("Not loaded");
        }
    }

    /// <summary>
    /// Gets a file provider that gives access to static assets that this plugin provides to the backend/UI.
    /// </summary>
    public IFileProvider GetPublicFileProvider()
    {
        AssertLoaded();

        // The root is resolved relative to the manifest directory. A missing directory yields an
        // empty provider instead of an exception.
        var publicFileBasePath = Path.GetFullPath(_manifest.PublicFiles.Root, _baseDir);
        if (!Directory.Exists(publicFileBasePath))
        {
            return new NullFileProvider();
        }

        // Sensitive exclusion hides dot-prefixed, hidden and system files from being served.
        return new PhysicalFileProvider(publicFileBasePath, ExclusionFilters.Sensitive);
    }

    /// <summary>
    /// Finds the cache configuration matching a given request path.
    /// </summary>
    /// <param name="path">The request path.</param>
    public CacheConfiguration GetCacheConfiguration(string path)
    {
        AssertLoaded();

        return PluginManifestUtil.GetCacheConfiguration(_manifest, path);
    }

    /// <summary>
    /// Loads a self-contained AssemblyLoadContext for dynamicaly-loaded plugins.
    /// </summary>
    private class AsmLoadContext : AssemblyLoadContext
    {
        /// <summary>
        /// Assemblies to load from the root context for cross-context compatibility.
        /// </summary>
        private static readonly IReadOnlyList<AssemblyName> SharedAssemblies =
        [
            // Hot-reload entries must be listed explictly so reloading works.
            new AssemblyName("Microsoft.WebTools.ApiEndpointDiscovery"),
            new AssemblyName("Microsoft.AspNetCore.Watch.BrowserRefresh"),
            new AssemblyName("Microsoft.WebTools.BrowserLink.Net"),

            // Core provider types must not be loaded from multiple contexts for type compatibility
            new AssemblyName("MeldaTro.Api"),
            new AssemblyName("Alvezo.Shared.Protobuf"),  
            new AssemblyName("Shared.DataStream"),
            new AssemblyName("Alvezo.Streaming"),

            // Types passed to API methods need to be in the same context
            new AssemblyName("OneOf"),
            new AssemblyName("Alvezo.Metadata"),
            new AssemblyName("Microsoft.Extensions.Logging.Abstractions"),
            
            typeof(Google.Protobuf.ByteString).Assembly.GetName(),
        ];

        private readonly ILogger _logger;
        private readonly ManifestPluginLoader _loader;
        private readonly string _asmBinDir;

        /// <summary>
        /// Constructs an instance of this assembly load context.
        /// </summary>
        /// <param name="logger">Logger instance to use.</param>
        /// <param name="loader">Plugin loader parent instance.</param>
        /// <param name="asmBinDir">Plugin bin directory; the same bin directory as the plugin's main assembly.</param>
        public AsmLoadContext(
            ILogger logger, 
            ManifestPluginLoader loader, 
            string asmBinDir)
        {
            _logger = logger;
            _loader = loader;
            _asmBinDir = asmBinDir;

            // Attached in the constructor so they are in place before the first
            // LoadFromAssemblyPath call.
            Resolving += ResolvingHandler;
            ResolvingUnmanagedDll += ResolvingHandlerUnmanaged;
        }

        /// <summary>
        /// Attempts to load a given assembly; if it exists in the shared assembly list, it is loaded from the root context, otherwise this context. 
        /// </summary>
        protected override Assembly? Load(AssemblyName assemblyName)
            {
                // Try to load from shared load context.
                if (SharedAssemblies.Any(t => t.Name == assemblyName.Name))
                {
                    _logger.LogDebug("LoadContext({manifestFile}): Shared loading {assemblyName}.",
                        _loader._manifestFilePath, assemblyName);
                    // Matches on simple name only and drops the version, so the host's copy is
                    // used whatever version the plugin was built against.
                    return AssemblyLoadContext.Default.LoadFromAssemblyName(
                        new AssemblyName(assemblyName.Name ?? string.Empty));
                }

                // Try to load from the plugin bin directory.
                var potentialFile = Path.Combine(_asmBinDir, assemblyName.Name + ".dll");
                // Only the main assembly's directory is probed; subdirectories are not.
                if (File.Exists(potentialFile))
                {
                    _logger.LogDebug("LoadContext({manifestFile}): Context loading {assemblyName}.",
                        _loader._manifestFilePath, assemblyName);
                    return LoadFromAssemblyPath(potentialFile);
                }

                // Fallback; don't try to resolve, it will produce confusing logs from the Microsoft build.
                _logger.LogDebug("LoadContext({manifestFile}): Not resolving {assemblyName}, resume fall-through.",
                    _loader._manifestFilePath, assemblyName);
                // Null lets the runtime fall back to the default context and then raise the
                // Resolving event.
                return null;
        }

        /// <summary>
        /// Handles assembly resolution events with the Resolver.
        /// </summary>
        private Assembly? ResolvingHandler(AssemblyLoadContext context, AssemblyName assemblyName)
        {
            // Runs only after Load and the default context both fail. Probes the manifest
            // directory, e.g. on .NET 10 and linux-x64: <manifest
            // dir>/net10.0/runtimes/linux-x64/native/<name>.dll. Identifiers are tried in the
            // order returned and the first match wins.
            var netRuntimeVersion = GetNetRuntimeVersion();
            
            foreach (var rid in RuntimeUtils.GetCompatibleRuntimeIdentifiers(RuntimeInformation.RuntimeIdentifier))
            {
                // try to find an exact match
                var searchDir = Path.Combine(
                    _loader._baseDir, 
                    netRuntimeVersion, 
                    "runtimes", 
                    rid, 
                    "native");
                if (!Directory.Exists(searchDir)) continue;

                var potentialAsmFile = Path.Combine(searchDir, assemblyName.Name ?? string.Empty) + ".dll";
                if (File.Exists(potentialAsmFile)) return LoadFromAssemblyPath(potentialAsmFile);
            }

            _logger.LogDebug("LoadContext({_manifestFile}: Failed to resolve {assemblyName}!",
                _loader._manifestFilePath, assemblyName);

            return null;
        }

        /// <summary>
        /// assemblyName is the library name as requested by the import; each extension is appended,
        /// e.g. "foo" is tried as foo.dll, foo.so and foo.dylib.
        /// </summary>
        private IntPtr ResolvingHandlerUnmanaged(Assembly context, string assemblyName)
        {
            var netRuntimeVersion = GetNetRuntimeVersion();
            
            foreach (var rid in RuntimeUtils.GetCompatibleRuntimeIdentifiers(RuntimeInformation.RuntimeIdentifier))
            {
                var searchDir = Path.Combine(
                    _loader._baseDir, 
                    netRuntimeVersion, 
                    "runtimes", 
                    rid, 
                    "native");
                if (!Directory.Exists(searchDir)) continue;

                foreach (var ext in ManifestPluginLoader.NativeLibraryExtensions)
                {
                    var potentialAsmFile = Path.Combine(searchDir, assemblyName) + ext;
                    if (File.Exists(potentialAsmFile)) return LoadUnmanagedDllFromPath(potentialAsmFile);
                }
            }

            _logger.LogDebug("LoadContext({_manifestFile}: Failed to resolve {assemblyName}!",
                _loader._manifestFilePath, assemblyName);

            // Zero tells the runtime this handler found nothing, so the load continues to fail.
            return IntPtr.Zero;
        }
    }

    /// <summary>
    /// Gets the net version, like "net10.0", corresponding to the server runtime.
    /// </summary>
    public static string GetNetRuntimeVersion()
    {
        // Environment.Version 10.0.x gives "net10.0"; plugin packages must use that folder name
        // for native probing to find anything.
        return $"net{Environment.Version.Major}.{Environment.Version.Minor}";
    }

    /// <summary>
    /// Gets all plugin providers.
    /// </summary>
    public IEnumerable<IPluginProvider> GetPluginProviders()
    {
        // An empty list triggers discovery again, so a plugin with no providers or a failed load
        // is rescanned on every call.
        if (!_providers.Any()) DiscoverPluginProviders();
        return _providers;
    }
}
