using System.Reflection;
using System.Runtime.Loader;
using MeldaTro.Api.Interfaces;
using MeldaTro.MainModule.PluginCommands;
using MeldaTro.PluginLoader;
using MeldaTro.PluginLoader.Options;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Options;
using PluginLoader;
using Status = PluginLoader.PluginCommandReturnValue.Types.PluginCommandStatus;

namespace BackEnd.Tests.Loader;

public sealed class PluginLoaderTests : IDisposable
{
    private readonly string _dir = Directory.CreateTempSubdirectory("plugins").FullName;
    private readonly RemotePluginLoader _loader;

    /// <summary>The LoaderTestPlugin build output (tests/PluginLoader/Plugin), beside no test assemblies.</summary>
    private static string PluginAssembly()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        var configuration = dir.Parent!.Name;
        while (!File.Exists(Path.Combine(dir.FullName, "BackEnd.slnx"))) dir = dir.Parent!;
        return Path.Combine(dir.FullName, "tests", "PluginLoader", "Plugin", "bin", configuration, "net10.0", "LoaderTestPlugin.dll");
    }

    public PluginLoaderTests()
    {
        // One plugin folder: plugin.json names this test assembly, public files under "public".
        var pluginDir = Directory.CreateDirectory(Path.Combine(_dir, "test")).FullName;
        Directory.CreateDirectory(Path.Combine(pluginDir, "public"));
        File.WriteAllText(Path.Combine(pluginDir, "public", "hello.txt"), "hi");
        File.WriteAllText(Path.Combine(pluginDir, "plugin.json"), System.Text.Json.JsonSerializer.Serialize(new
        {
            Assembly = PluginAssembly(),
            PublicFiles = new { Root = "public", Cache = new Dictionary<string, object>() }
        }));
        var services = new ServiceCollection().AddLogging().BuildServiceProvider();
        _loader = new RemotePluginLoader(services, Options.Create(new ApplicationOptions { PluginPath = _dir }),
            NullLogger<RemotePluginLoader>.Instance, NullLoggerFactory.Instance);
    }

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void Manifest_plugin_loads_in_its_own_context_sharing_the_api()
    {
        Assert.Equal(["TestPlugin"], _loader.EnumeratePlugins());

        var provider = _loader.GetPluginProvider("TestPlugin")!;
        var context = AssemblyLoadContext.GetLoadContext(provider.GetType().Assembly)!;
        Assert.NotSame(AssemblyLoadContext.Default, context);
        Assert.Equal("LoaderTestPlugin", provider.GetType().Assembly.GetName().Name);
        Assert.Same(typeof(IPluginProvider).Assembly, context.LoadFromAssemblyName(new AssemblyName("MeldaTro.Api")));
        Assert.Same(typeof(Google.Protobuf.ByteString).Assembly,
            context.LoadFromAssemblyName(typeof(Google.Protobuf.ByteString).Assembly.GetName()));
        Assert.NotSame(typeof(MeldaTro.Sdk.PluginBase).Assembly, context.LoadFromAssemblyName(new AssemblyName("MeldaTro.Sdk")));
    }

    [Fact]
    public void Plugin_instance_and_modules_get_owner_id_settings_and_submodules()
    {
        var info = _loader.GetRemotePluginInfo().Single();
        var id = Guid.NewGuid();
        var plugin = _loader.CreateRemotePluginInstance(info, id, new PluginConfig("{\"DeviceSettings\":{\"ServerInfo\":\"cam\"}}"),
            _ => Task.FromResult(new PluginCommandReturnValue()), _ => Task.CompletedTask)!;

        Assert.Equal(id, plugin.InstanceId);
        Assert.Contains("cam", plugin.Settings.ToString());

        Guid io = Guid.NewGuid(), md = Guid.NewGuid();
        Assert.Equal(Status.Success, plugin.CreatePluginModule(new CreateModuleParams { ModuleType = typeof(IIOModule), ModuleId = io }).Status);
        Assert.Equal(Status.Success, plugin.CreatePluginModule(new CreateModuleParams
            { ModuleType = typeof(IMetadataModule), ModuleId = md, SubmoduleReferences = { io } }).Status);

        var module = (IBaseModulePreInit)plugin.GetModule(md)!;
        Assert.Same(plugin, module.Owner);
        Assert.Equal(md, module.ModuleId);
        Assert.NotNull(module.SendCommandHandler);
        Assert.Equal("IIOModule", plugin.GetModule(md)!.GetModuleDescriptor().Submodules.GetValue()[io]);
        Assert.Equal(Status.ResultDataExists, plugin.CreatePluginModule(new CreateModuleParams { ModuleType = typeof(IIOModule), ModuleId = io }).Status);
    }

    [Fact]
    public async Task Loader_commands_answer_and_report_errors()
    {
        var handler = new PluginCommandHandler(_loader, NullLoggerFactory.Instance,
            _ => Task.FromResult(new PluginCommandReturnValue()), _ => Task.CompletedTask);
        Task<PluginCommandReturnValue> Run(PluginCommandWrapper w) => handler.HandlePluginCommandAsync(w, default);
        var id = Guid.NewGuid();

        Assert.Contains("TestPlugin", (await Run(new() { PluginListParams = new() { NameOnly = true } })).ReturnValueListString.GetValue());
        Assert.Equal(Status.InternalError, (await Run(new() { PluginCreateParams = new() { PluginName = "Nope", PluginId = id } })).Status);
        Assert.Equal(Status.InternalError, (await Run(new() { PluginCreateParams = new() { PluginName = "TestPlugin", PluginId = id, Json = "{bad" } })).Status);
        Assert.Equal(Status.Success, (await Run(new() { PluginCreateParams = new() { PluginName = "TestPlugin", PluginId = id, Json = "{}" } })).Status);
        Assert.Equal(Status.PluginInstancePresent, (await Run(new() { PluginCreateParams = new() { PluginName = "TestPlugin", PluginId = id } })).Status);
        Assert.Equal("TestPlugin", (await Run(new() { PluginListInstancesParams = new() })).ReturnValueDictGuidString.GetValue()[id]);

        var moduleId = Guid.NewGuid();
        Assert.Equal(Status.Success, (await Run(new() { Instance = id, ModuleCreateParams = new() { ModuleType = typeof(IIOModule), ModuleId = moduleId } })).Status);
        Assert.Equal(Status.PluginInstanceNotFound, (await Run(new() { Instance = Guid.NewGuid(), ModuleCreateParams = new() { ModuleType = typeof(IIOModule), ModuleId = moduleId } })).Status);
        Assert.Equal(Status.Success, (await Run(new() { Instance = id, ModuleRemoveParams = new() { ModuleId = moduleId } })).Status);
        Assert.Equal(Status.ResultDataNotFound, (await Run(new() { Instance = id, ModuleRemoveParams = new() { ModuleId = moduleId } })).Status);

        Assert.Equal("hi", (await Run(new() { PublicFileParams = new() { Path = "hello.txt" } })).ReturnValueGetPublicFileResult.Contents.ToStringUtf8());
        Assert.Equal(Status.PathNotFound, (await Run(new() { PublicFileParams = new() { Path = "missing.txt" } })).Status);
        Assert.Equal(Status.PluginNotFound, (await Run(new() { ValidateSettingsParams = new() { PluginType = "Nope" } })).Status);

        Assert.Equal(Status.Success, (await Run(new() { PluginRemoveParams = new() { PluginId = id } })).Status);
        Assert.Equal(Status.PluginInstanceNotFound, (await Run(new() { PluginRemoveParams = new() { PluginId = id } })).Status);
        Assert.Equal(Status.Success, (await Run(new() { PluginsResetParams = new() })).Status);
    }
}
