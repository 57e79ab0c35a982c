using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using MeldaTro.Api.Constants;
using MeldaTro.Grpc;
using MeldaTro.Grpc.Client;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.SelroLix;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using PluginLoader;
using Xunit;

namespace BackEnd.Tests.Gateway;

/// <summary>The gateway is started once per process and reads the process environment: these tests run alone.</summary>
[CollectionDefinition(nameof(GatewayProcess), DisableParallelization = true)]
public class GatewayProcess;

[Collection(nameof(GatewayProcess))]
public class GatewayStartupTests
{
    [StructLayout(LayoutKind.Sequential)]
    struct StartupParams
    {
        public int ApiMajor;
        public int ApiMinor;
        public int ApiPatch;
        public CommandCallHandler ExecuteSelroLixCommand;
    }

    static unsafe bool NoCoreHandler(void* context, void* data, int size, RequestProtoBytesBuffer buffer) => false;

    // The core's part: every command is kept and answered with success (an empty setup for GetConfiguration).
    static readonly ConcurrentQueue<SelroLixCommand> CoreCommands = new();
    static readonly unsafe CommandCallHandler Core = CoreHandler, NoCore = NoCoreHandler;

    static unsafe bool CoreHandler(void* context, void* data, int size, RequestProtoBytesBuffer buffer)
    {
        var command = SelroLixCommand.Parser.ParseFrom(new ReadOnlySpan<byte>(data, size));
        CoreCommands.Enqueue(command);
        var result = new SelroLixCommandResult { Status = SelroLixCommandResult.Types.Status.Success };
        if (command.ArgsCase == SelroLixCommand.ArgsOneofCase.GetConfiguration)
            result.GetConfiguration = new GetConfigurationResult { HardwareSetup = new() };
        var length = result.CalculateSize();
        result.WriteTo(new Span<byte>(buffer(context, length), length));
        return true;
    }

    static int Start(int major, int minor, int patch, CommandCallHandler core)
    {
        var startup = new StartupParams { ApiMajor = major, ApiMinor = minor, ApiPatch = patch, ExecuteSelroLixCommand = core };
        var size = Marshal.SizeOf<StartupParams>();
        var buffer = Marshal.AllocHGlobal(size);
        try
        {
            Marshal.StructureToPtr(startup, buffer, false);
            return MeldaTro.Gateway.SelroLix.Gateway.Startup(buffer, size);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    [Theory]
    [InlineData(1, 0, 0)]
    [InlineData(0, 2, 0)]
    public void Startup_refuses_a_core_with_another_major_or_a_newer_minor_api(int major, int minor, int patch)
    {
        var ex = Assert.Throws<InvalidOperationException>(() => Start(major, minor, patch, NoCore));
        Assert.Contains($"SelroLix: {major}.{minor}.{patch}", ex.Message);
    }

    [Fact]
    public async Task Core_starts_the_gateway_and_a_loader_registers_while_clients_of_another_api_are_refused()
    {
        Assert.Throws<InvalidOperationException>(() => Handle(new GatewayCommand { GetConnectedClients = new() }));

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var url = $"https://127.0.0.1:{port}";
        // The gateway serves gRPC over TLS only: a certificate of its own in the user's store (taken out again below),
        // no client certificates, the database in a temporary file.
        using var key = RSA.Create(2048);
        var request = new CertificateRequest($"CN=gateway-test-{Guid.NewGuid()}", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
        using var certificate = X509CertificateLoader.LoadPkcs12(created.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.Exportable);
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(certificate);
        var settings = new Dictionary<string, string>
        {
            ["HttpsSslServer__Url"] = url,
            ["HttpsSslServer__Certificate__Thumbprint"] = certificate.Thumbprint,
            ["HttpsSslServer__Certificate__Location"] = "CurrentUser",
            ["HttpsSslServer__Certificate__Store"] = "My",
            ["HttpsDefault__UseCertificateAuthentication"] = "DontUse",
            ["UPDATE_CERT_LOCATION"] = "currentuser",
            ["DB_FILENAME"] = Path.Combine(Path.GetTempPath(), $"gateway-{Guid.NewGuid()}.db"),
        };
        AppDomain.CurrentDomain.ProcessExit += (_, _) => File.Delete(settings["DB_FILENAME"]);
        foreach (var (name, value) in settings) Environment.SetEnvironmentVariable(name, value);
        try
        {
            Assert.True(Start(0, 1, 0, Core) > 0);
        }
        finally
        {
            foreach (var name in settings.Keys) Environment.SetEnvironmentVariable(name, null);
            store.Remove(certificate);
        }
        Assert.Contains(CoreCommands, c => c.ArgsCase == SelroLixCommand.ArgsOneofCase.GetActionInfos);

        for (var i = 0; i < 50 && !await GRPCClient.IsPortOpenAsync(new Uri(url), TimeSpan.FromMilliseconds(100), CancellationToken.None); i++)
            await Task.Delay(100);
        using var channel = GrpcChannel.ForAddress(url, new GrpcChannelOptions
        {
            HttpHandler = new SocketsHttpHandler { SslOptions = { RemoteCertificateValidationCallback = (_, c, _, _) => c?.GetCertHashString() == certificate.Thumbprint } }
        });
        var raw = new CommandServiceDefinitions.CommandServiceDefinitionsClient(channel);
        var register = new RegisterParameters { ClientId = Guid.NewGuid(), Name = "old loader" };
        Assert.Equal(GuidConstants.ErrorGrpcApiVersion, (Guid)await raw.RegisterAsync(register));
        Assert.Equal(GuidConstants.ErrorGrpcApiVersion, (Guid)await raw.RegisterAsync(register, new Grpc.Core.Metadata { { "G-Remote-Api", Guid.NewGuid().ToString("D") } }));

        var loaderId = Guid.NewGuid();
        // A reset is answered after 300 ms, or never while unansweredResets is set.
        var unansweredResets = false;
        var answeredResets = 0;
        var loader = new GRPCClient(new RegisterParameters
            {
                ClientId = loaderId, Name = "loader", ClientVersion = new Version(1, 0),
                PluginTypes = new[] { new Models.PluginLoader.RemotePluginInfo { DisplayName = "Camera", FactoryName = "Camera.Provider", Channels = new() } }.Wrap()
            }, channel,
            async (command, _) =>
            {
                if (command.PluginsResetParams != null)
                {
                    await Task.Delay(unansweredResets ? Timeout.Infinite : 300);
                    Interlocked.Increment(ref answeredResets);
                }
                return new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success, MessageId = command.MessageId };
            },
            NullLogger.Instance);
        Assert.True(await loader.ConnectAsync());

        var connected = Task.Run(async () =>
        {
            while (!CoreCommands.Any(c => c.ClientConenctionChanged?.ClientInfo?.ClientId is { } id && (Guid)id == loaderId))
                await Task.Delay(50);
        });
        await connected.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Contains(CoreCommands, c => c.ClientConenctionChanged?.ClientInfo?.PluginInfos.SingleOrDefault()?.FactoryName == "Camera.Provider");

        var result = Handle(new GatewayCommand { GetConnectedClients = new() });
        Assert.Equal(GatewayCommandResult.Types.Status.Success, result.Status);
        Assert.Equal([loaderId], result.GetConnectedClients.ClientIds.Select(id => (Guid)id));

        // what the loader pushes reaches the core as core commands
        var pluginId = Guid.NewGuid();
        var ioId = Guid.NewGuid();
        var pushed = await loader.SendCommandAsync(new PluginCommandWrapper
        {
            Instance = pluginId,
            ModuleCommandParams = new() { ModuleId = ioId, IoModuleCommandParam = new() { OnDigitalInputChangedParams = new() { InputId = 1, InputState = PluginLoader.Enums.DigitalInputState.High } } }
        }, TimeSpan.FromSeconds(5));
        Assert.Equal(PluginCommandReturnValue.Types.PluginCommandStatus.Ok, pushed.Status);
        var input = CoreCommands.Single(c => c.DigitalInputStateChanged != null).DigitalInputStateChanged;
        Assert.Equal((pluginId, ioId, 1u, DigitalInputStateChangedCommand.Types.InputState.Active), ((Guid)input.PluginId, (Guid)input.ModuleChannelId, input.InputId, input.State));

        // the core's setup is imported into the gateway's database
        result = Handle(new GatewayCommand
        {
            NotifySetupChanged = new() { Reason = SetupChangeReason.Initial, HardwareSetup = new() { Nodes = { new HardwareNode { Id = pluginId, LoaderId = loaderId, FactoryName = "Camera.Provider", DisplayName = "Camera 1" } } } }
        });
        Assert.Equal(GatewayCommandResult.Types.Status.Success, result.Status);
        var plugins = SelroLixBridge.Instance.AppServices.GetRequiredService<RemotePluginGateway.API.Service.IDataService>().PluginsRepository;
        Assert.Equal("Camera 1", plugins.FindById(pluginId)?.DisplayName);

        // a removed instance is no longer listed
        var gateway = SelroLixBridge.Instance.AppServices.GetRequiredService<RemotePluginGateway.API.IPluginGateway>();
        var instance = Guid.NewGuid();
        Handle(new GatewayCommand { CreatePluginInstance = new() { ClientId = loaderId, PluginName = "Camera", PluginId = instance, PluginConfig = "" } });
        for (var i = 0; i < 50 && !gateway.PluginInstances.Contains(instance); i++)
            await Task.Delay(100);
        Assert.Equal(GatewayCommandResult.Types.Status.Success, Handle(new GatewayCommand { RemovePluginInstance = new() { PluginId = instance } }).Status);
        Assert.DoesNotContain(instance, gateway.PluginInstances);

        // resets go out in sequence: two at once are both answered and a later command follows them
        Handle(new GatewayCommand { ResetMeldaTro = new() { ClientId = loaderId } });
        Handle(new GatewayCommand { ResetMeldaTro = new() { ClientId = loaderId } });
        var afterResets = Task.Run(ListInstances);
        Assert.True(afterResets.Wait(TimeSpan.FromSeconds(5)));
        Assert.Equal(GatewayCommandResult.Types.Status.Success, afterResets.Result.Status);
        // once the loader answered both, a command that follows them finds no barrier left
        for (var i = 0; i < 50 && answeredResets < 2; i++)
            await Task.Delay(100);
        ListInstances();
        // a reset the loader never answers times out: the command held behind it fails, the next one goes out
        unansweredResets = true;
        Handle(new GatewayCommand { ResetMeldaTro = new() { ClientId = loaderId } });
        var held = Task.Run(ListInstances);
        Assert.True(held.Wait(TimeSpan.FromSeconds(15)));
        Assert.Equal("A required sequenced command failed", held.Result.Message);
        Assert.Equal(GatewayCommandResult.Types.Status.Success, ListInstances().Status);
        await loader.StopAsync();

        GatewayCommandResult ListInstances() => Handle(new GatewayCommand { GetPluginInstances = new() { ClientId = loaderId } });
    }

    static byte[] _result = [];

    static unsafe GatewayCommandResult Handle(GatewayCommand command)
    {
        var bytes = command.ToByteArray();
        fixed (byte* data = bytes)
        {
            Assert.True(MeldaTro.Gateway.SelroLix.Gateway.HandleGatewayCommand(null, data, bytes.Length, (context, size) =>
            {
                _result = GC.AllocateArray<byte>(size, pinned: true);
                return (void*)Marshal.UnsafeAddrOfPinnedArrayElement(_result, 0);
            }));
        }
        return GatewayCommandResult.Parser.ParseFrom(_result);
    }
}
