using Google.Protobuf;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using PluginLoader;
using PluginLoader.Modules;

namespace BackEnd.Tests.Protocol;

/// <summary>The gateway <-> core commands and the loader commands through their bytes and, via their descriptors, JSON.</summary>
public class CoreCommandBytesTests
{
    private static T RoundTrip<T>(T message) where T : IMessage<T>, new()
    {
        var parser = new MessageParser<T>(() => new T());
        var fromBytes = parser.ParseFrom(message.ToByteArray());
        Assert.Equal(message, fromBytes);
        var fromJson = JsonParser.Default.Parse<T>(JsonFormatter.Default.Format(message));
        Assert.Equal(message, fromJson);
        return fromBytes;
    }

    [Fact]
    public void GatewayAndSelroLixCommandsRoundTripThroughTheirBytes()
    {
        var pluginId = System.Guid.NewGuid();
        var gateway = RoundTrip(new GatewayCommand
        {
            Id = 4,
            UpdatePluginMapping = new UpdatePluginMappingCommand
            {
                PluginId = pluginId,
                Modules = { new ModuleMapping { ModuleId = System.Guid.NewGuid(), ModuleType = PluginModuleType.Io } }
            }
        });
        Assert.Equal(GatewayCommand.ArgsOneofCase.UpdatePluginMapping, gateway.ArgsCase);
        Assert.Equal(pluginId, (System.Guid)gateway.UpdatePluginMapping.PluginId);
        RoundTrip(new GatewayCommand { Id = 5, ResetMeldaTro = new ResetPluginsCommand { ClientId = System.Guid.NewGuid() } });
        RoundTrip(new GatewayCommandResult { Id = 4, Status = GatewayCommandResult.Types.Status.Failure, Message = "no mapping" });

        var push = RoundTrip(new SelroLixCommand
        {
            PushImage = new PushImageCommand { PluginId = pluginId, StreamId = System.Guid.NewGuid(), UtcTime = 42, Codec = CodecType.H264, Image = ByteString.CopyFromUtf8("frame") }
        });
        Assert.Equal("frame", push.PushImage.Image.ToStringUtf8());
        RoundTrip(new SelroLixCommand { ReportSyncState = new ReportSyncStateCommand { PluginId = pluginId, State = ReportSyncStateCommand.Types.SyncState.InSync } });
        RoundTrip(new SelroLixCommand { PushConfiguration = new PushConfigurationCommand { HardwareSetup = new HardwareSetup { Nodes = { new HardwareNode { Id = pluginId, DisplayName = "cam" } } } } });
        RoundTrip(new SelroLixCommandResult { Status = SelroLixCommandResult.Types.Status.DuringStartup, ReadGlobalData = new ReadGlobalDataResult { Bytes = ByteString.CopyFromUtf8("data") } });
    }

    [Fact]
    public void LoaderCommandsRoundTripThroughTheFirstCommitsDescriptors()
    {
        var command = RoundTrip(new PluginCommandWrapper
        {
            Instance = System.Guid.NewGuid(),
            MessageId = 11,
            ModuleCommandParams = new ModuleCommandParams
            {
                ModuleId = System.Guid.NewGuid(),
                PtzModuleCommandParam = new PTZModuleCommandParam { OnCameraTourStartParams = new OnCameraTourStartParams { TourID = 2, TourName = "round" } }
            }
        });
        Assert.True(command.ModuleCommandParams.PtzModuleCommandParam.OnCameraTourStartParams.HasTourName);
        RoundTrip(new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Ok, MessageId = 11, ReturnValueListGuid = new[] { System.Guid.NewGuid() }.Wrap() });
        // first commit's message code under descriptors generated here (data stream, PTZ, HTTP plugin commands)
        RoundTrip(new PluginCommandReturnValue { ReturnValueRequestModuleDataStreamReply = new() { Channel = 2, InitialParameters = new() { Video = new() { FrameDistanceMs = 40 } } } });
        RoundTrip(new PTZModuleCommandParam { OnSpecialFunctionsParams = new OnSpecialFunctionsParams { State = true, SpecialKey = 3 } });
        RoundTrip(new PluginCommandParams { HttpPluginCommandParam = new() { StartStreamParams = new() { Url = "rtsp://127.0.0.1/stream" } } });
    }
}
