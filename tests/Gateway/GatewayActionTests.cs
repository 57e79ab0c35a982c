using System.Reflection;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.SelroLix;
using MeldaTro.Gateway.SelroLix.Mapping;
using MeldaTro.Gateway.SelroLix.Service;
using Microsoft.Extensions.Logging.Abstractions;
using PluginLoader;
using RemotePluginGateway.API;

namespace BackEnd.Tests.Gateway;

public class GatewayActionTests
{
    // Keeps what the handler sends to the loaders.
    public class SentCommands : DispatchProxy
    {
        public readonly TaskCompletionSource<PluginCommandWrapper> Sent = new(TaskCreationOptions.RunContinuationsAsynchronously);
        protected override object? Invoke(MethodInfo? m, object?[]? a)
        {
            Sent.TrySetResult((PluginCommandWrapper)a![0]!);
            return Task.FromResult(new PluginCommandReturnValue());
        }
    }

    static ModuleMapping Module(System.Guid id, PluginModuleType type, int resourceType, int globalNumber = 1, int remoteNumber = 0) =>
        new() { ModuleId = id, ModuleType = type, Resources = { new ResourceMapping { GlobalNumber = globalNumber, ResourceType = resourceType, RemoteNumber = remoteNumber } } };

    static ActionParameterInfo Parameter(string name, ActionParameterType type) => new() { Name = name, Type = type };

    /// <summary>The gateway's command handler, with the core's action list as given.</summary>
    static GatewayCommandHandler Handler(out IPluginGateway gateway, ActionInfo action)
    {
        gateway = DispatchProxy.Create<IPluginGateway, SentCommands>();
        var actions = new ActionSchemasService();
        actions.SetActionSchemas(new ActionInfosWrapper { Actions = { action } });
        return new GatewayCommandHandler(gateway, new SelroLixInternalMapping(), null!, actions, null!, null!, null!,
            new GatewaySerialCommandDispatcher(gateway, NullLogger<GatewaySerialCommandDispatcher>.Instance));
    }

    [Fact]
    public async Task PtzActionOnAMappedCameraGoesToItsPtzModule_OtherActionsAreRefused()
    {
        // The core's action list: PanLeft takes its camera (media channel) and a speed.
        var handler = Handler(out var gateway, new ActionInfo { Name = "PanLeft", Parameters = { Parameter("Camera", ActionParameterType.Mediachannel), Parameter("Speed", ActionParameterType.Int) } });
        var pluginId = System.Guid.NewGuid();
        var ptzId = System.Guid.NewGuid();
        GatewayCommandResult Act(string action, System.Guid? plugin = null) =>
            handler.Handle(new GatewayCommand { ReceiveAction = new ReceiveActionCommand { PluginId = plugin ?? pluginId, ActionData = action } });

        Assert.Equal(GatewayCommandResult.Types.Status.Success, handler.Handle(new GatewayCommand
        {
            UpdatePluginMapping = new() { PluginId = pluginId, Modules = { Module(System.Guid.NewGuid(), PluginModuleType.Imaging, 0), Module(ptzId, PluginModuleType.Ptz, 3) } }
        }).Status);
        // a mapping with a module type it does not know is refused whole: the plugin keeps its mapping
        Assert.Equal("Unknown module type (Parameter 'ModuleType')", handler.Handle(new GatewayCommand
        {
            UpdatePluginMapping = new() { PluginId = pluginId, Modules = { Module(System.Guid.NewGuid(), PluginModuleType.Metadata, 0) } }
        }).Message);

        Assert.StartsWith("could not parse action: Unknown action 'TiltUp'", Act("TiltUp (Camera: {7, 1, Cam}, Speed: 30)").Message);
        Assert.StartsWith("could not parse action: Invalid input, action string properties", Act("PanLeft (Camera: {7, 1, Cam}, Speed: fast)").Message);
        Assert.Equal("unknown plugin", Act("PanLeft (Camera: {7, 1, Cam}, Speed: 30)", System.Guid.NewGuid()).Message);
        Assert.Equal("unknown action", Act("PanLeft (Camera: {7, 2, Cam}, Speed: 30)").Message);

        Assert.Equal(GatewayCommandResult.ArgsOneofCase.ReceiveAction, Act("PanLeft (Camera: {7, 1, Cam}, Speed: 30)").ArgsCase);
        var sent = await ((SentCommands)(object)gateway).Sent.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(pluginId, (System.Guid)sent.Instance);
        Assert.Equal(ptzId, (System.Guid)sent.ModuleCommandParams.ModuleId);
        Assert.Equal(-30, sent.ModuleCommandParams.PtzModuleCommandParam.OnPanParams.Speed);
    }

    [Fact]
    public async Task TourStartAndRawHttpCommandOnAMappedCameraGoToItsPtzModule()
    {
        var ptzId = System.Guid.NewGuid();
        async Task<PluginLoader.Modules.PTZModuleCommandParam> Sent(ActionInfo info, string action)
        {
            var handler = Handler(out var gateway, info);
            var pluginId = System.Guid.NewGuid();
            handler.Handle(new GatewayCommand { UpdatePluginMapping = new() { PluginId = pluginId, Modules = { Module(System.Guid.NewGuid(), PluginModuleType.Imaging, 0), Module(ptzId, PluginModuleType.Ptz, 3) } } });
            Assert.Equal(GatewayCommandResult.ArgsOneofCase.ReceiveAction, handler.Handle(new GatewayCommand { ReceiveAction = new ReceiveActionCommand { PluginId = pluginId, ActionData = action } }).ArgsCase);
            var sent = await ((SentCommands)(object)gateway).Sent.Task.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(ptzId, (System.Guid)sent.ModuleCommandParams.ModuleId);
            return sent.ModuleCommandParams.PtzModuleCommandParam;
        }

        var tour = (await Sent(new ActionInfo { Name = "CodePlcRecordActionTourStart", Parameters = { Parameter("Camera", ActionParameterType.Mediachannel), Parameter("TourID", ActionParameterType.Int), Parameter("TourName", ActionParameterType.Text) } },
            "CodePlcRecordActionTourStart (Camera: {7, 1, Cam}, TourID: 2, TourName: \"round\")")).OnCameraTourStartParams;
        Assert.Equal((2, "round"), (tour.TourID, tour.TourName));
        // the raw command's query string is part of the path the camera gets
        var http = (await Sent(new ActionInfo { Name = "IPCameraRawCommand", Parameters = { Parameter("Camera", ActionParameterType.Mediachannel), Parameter("URL", ActionParameterType.Text), Parameter("POST", ActionParameterType.Text) } },
            "IPCameraRawCommand (Camera: {7, 1, Cam}, URL: \"http://cam/cgi-bin/ptz.cgi?move=left&speed=3\", POST: \"\")")).OnHttpCommandParams;
        Assert.Equal("/cgi-bin/ptz.cgi?move=left&speed=3", http.Path);
    }

    [Fact]
    public async Task RelayActionOnAMappedOutputGoesToTheIoModuleAsItsOutputNumber_AnInputIsRefused()
    {
        var handler = Handler(out var gateway, new ActionInfo { Name = "CodePlcRecordActionSetOutput", Parameters = { Parameter("Contact", ActionParameterType.Mediachannel), Parameter("State", ActionParameterType.Int) } });
        System.Guid pluginId = System.Guid.NewGuid(), ioId = System.Guid.NewGuid();
        var mapping = new UpdatePluginMappingCommand { PluginId = pluginId, Modules = { Module(ioId, PluginModuleType.Io, 2, globalNumber: 2, remoteNumber: 1) } };
        mapping.Modules[0].Resources.Add(new ResourceMapping { GlobalNumber = 1, ResourceType = 1 });
        handler.Handle(new GatewayCommand { UpdatePluginMapping = mapping });
        GatewayCommandResult Act(string action) => handler.Handle(new GatewayCommand { ReceiveAction = new ReceiveActionCommand { PluginId = pluginId, ActionData = action } });

        Assert.Equal("unknown action", Act("CodePlcRecordActionSetOutput (Contact: {1, 1, Input}, State: 1)").Message);
        Assert.Equal(GatewayCommandResult.ArgsOneofCase.ReceiveAction, Act("CodePlcRecordActionSetOutput (Contact: {2, 2, Relay}, State: 1)").ArgsCase);
        var sent = await ((SentCommands)(object)gateway).Sent.Task.WaitAsync(TimeSpan.FromSeconds(5));
        Assert.Equal(ioId, (System.Guid)sent.ModuleCommandParams.ModuleId);
        var output = sent.ModuleCommandParams.IoModuleCommandParam.OnSetDigitalOutputParams;
        Assert.Equal((1u, PluginLoader.Enums.DigitalOutputState.Close), (output.OutputId, output.OutputState));
    }
}
