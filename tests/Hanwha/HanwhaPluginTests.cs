using System.Runtime.Loader;
using CameraStandIn;
using MeldaTro.Api.Interfaces;
using MeldaTro.PluginLoader;
using MeldaTro.PluginLoader.Metadata;
using MeldaTro.PluginLoader.Options;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using PluginLoader;
using PluginLoader.Enums;
using PluginLoader.Modules;

namespace BackEnd.Tests.Hanwha;

// The plugin writes generated event templates where the converter tests read them.
[Collection("Metadata templates")]
public class HanwhaPluginTests
{
    private sealed class Config(string json) : IPluginConfig
    {
        public string? GetPluginConfiguration() => json;
    }

    /// <summary>The loader's plugins/ folder that the HanwhaPlugin build copies the plugin into.</summary>
    private static string PluginFolder()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        var configuration = dir.Parent!.Name;
        while (!File.Exists(Path.Combine(dir.FullName, "BackEnd.slnx"))) dir = dir.Parent!;
        return Path.Combine(dir.FullName, "MeldaTro.PluginLoader.Service", "bin", configuration, "net10.0", "plugins");
    }

    private static async Task<string> WaitForRequest(Camera camera, string part)
    {
        for (var i = 0; i < 100; i++)
        {
            var hit = camera.Requests.FirstOrDefault(r => r.Contains(part));
            if (hit != null) return hit;
            await Task.Delay(100);
        }
        throw new TimeoutException($"No request with '{part}': {string.Join(" | ", camera.Requests)}");
    }

    /// <summary>The Hanwha plugin as the loader finds it in its plugins/ folder, set to the camera stand-in.</summary>
    private static RemotePluginLoader CreateLoader(out ServiceProvider services)
    {
        services = new ServiceCollection().AddLogging()
            .AddSingleton<IOnvifXmlMetadataConverterFactory>(new OnvifXmlMetadataConverterFactory(Path.Combine(AppContext.BaseDirectory, "MetadataTemplates")))
            .BuildServiceProvider();
        return new RemotePluginLoader(services, Options.Create(new ApplicationOptions { PluginPath = PluginFolder() }),
            services.GetRequiredService<ILogger<RemotePluginLoader>>(), services.GetRequiredService<ILoggerFactory>());
    }

    private static (IRemotePlugin, Models.PluginLoader.RemotePluginInfo) CreatePlugin(Camera camera, Guid imageId, SendCommandDelegate send, PushCommandDelegate? push = null)
    {
        var loader = CreateLoader(out _);
        var info = Assert.Single(loader.GetRemotePluginInfo(), i => i.DisplayName == "Hanwha");
        return (loader.CreateRemotePluginInstance(info, Guid.NewGuid(), new Config(Settings(camera, imageId)), send, push ?? (_ => Task.CompletedTask))!, info);
    }

    private static string Settings(Camera camera, Guid imageId) => $$$"""
            {"DeviceSettings":{"ConnectionSettings":{"Host":"127.0.0.1","Port":{{{camera.HttpPort}}},"RTSPPort":{{{camera.RtspPort}}},"User":"admin","PassEnc":"secret"},
             "IndividualSettings":{"EnablePtzDiscovery":true,"HanwhaAreaZoomChannelID":5}},
             "ChannelSettings":{"0":{"HeadId":0,"ImageModuleId":"{{{imageId}}}"} } }
            """;

    [Fact]
    public async Task LoaderFindsThePluginAndItsPtzModuleAreaZoomsOnTheDiscoveredChannel()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        Guid ptzId = Guid.NewGuid(), metadataId = Guid.NewGuid(), imageId = Guid.NewGuid();
        var pushed = new System.Collections.Concurrent.ConcurrentQueue<PluginCommandWrapper>();
        var (plugin, info) = CreatePlugin(camera, imageId, _ => Task.FromResult(new PluginCommandReturnValue()), c => { pushed.Enqueue(c); return Task.CompletedTask; });
        Assert.Contains("HanwhaAreaZoomChannelID", info.DefaultSettings);
        Assert.NotEqual(AssemblyLoadContext.Default, AssemblyLoadContext.GetLoadContext(plugin.GetType().Assembly));

        Assert.Equal(PluginCommandReturnValue.Types.PluginCommandStatus.Success,
            plugin.CreatePluginModule(new CreateModuleParams { ModuleId = ptzId, ModuleType = typeof(IPTZModule) }).Status);
        plugin.CreatePluginModule(new CreateModuleParams { ModuleId = metadataId, ModuleType = typeof(IMetadataModule) });
        plugin.CreatePluginModule(new CreateModuleParams { ModuleId = imageId, ModuleType = typeof(IImageModule), SubmoduleReferences = { ptzId, metadataId } });

        // Channel 0 answers with an error code, channel 1 is the PTZ one: discovery wins over the configured 5.
        await WaitForRequest(camera, "ptzsettings&action=view&Channel=1");
        // The image module started its metadata submodule: the camera's ONVIF XML arrives as metadata frames.
        for (var i = 0; i < 50 && !pushed.Any(c => c.PluginMessage?.OriginModule == metadataId); i++) await Task.Delay(100);
        Assert.Contains(pushed, c => c.PluginMessage?.OriginModule == metadataId);
        plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = ptzId,
            PtzModuleCommandParam = new PTZModuleCommandParam
            {
                OnCameraAreaZoomParams = new OnCameraAreaZoomParams { X = 100.5f, Y = 50, ZoomDirection = ZoomDirection.ZoomIn, RectangleWidth = 7, RectangleHeight = 4, Width = 640, Height = 480 }
            }
        });
        Assert.Equal("GET /stw-cgi/ptzcontrol.cgi?msubmenu=areazoom&action=control&Type=ZoomIn&Channel=1&X1=97&X2=103&Y1=48&Y2=52&TileWidth=640&TileHeight=480",
            await WaitForRequest(camera, "areazoom"));

        // New settings restart the modules on fresh runtime data: without discovery the configured channel is used.
        await plugin.UpdatePluginSettings(new UpdatePluginSettingsParams
        {
            UpdatedSettings = """{"DeviceSettings":{"IndividualSettings":{"EnablePtzDiscovery":false,"HanwhaAreaZoomChannelID":5}}}"""
        });
        for (var i = 0; i < 100 && !camera.Requests.Any(r => r.Contains("areazoom") && r.Contains("Channel=5")); i++)
        {
            plugin.HandleGenericCommand(new ModuleCommandParams
            {
                ModuleId = ptzId,
                PtzModuleCommandParam = new PTZModuleCommandParam { OnCameraAreaZoomParams = new OnCameraAreaZoomParams { X = 10, Y = 10, Width = 640, Height = 480 } }
            });
            await Task.Delay(100);
        }
        Assert.Contains(camera.Requests, r => r.Contains("areazoom&action=control&Type=1x&Channel=5"));
        ((IDisposable)plugin).Dispose();
    }

    [Fact]
    public async Task PtzModuleMovesStopsAndCallsUpAndSavesPresets()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        Guid ptzId = Guid.NewGuid(), imageId = Guid.NewGuid();
        var (plugin, _) = CreatePlugin(camera, imageId, _ => Task.FromResult(new PluginCommandReturnValue()));
        plugin.CreatePluginModule(new CreateModuleParams { ModuleId = ptzId, ModuleType = typeof(IPTZModule) });
        plugin.CreatePluginModule(new CreateModuleParams { ModuleId = imageId, ModuleType = typeof(IImageModule), SubmoduleReferences = { ptzId } });
        await WaitForRequest(camera, "ptzsettings&action=view&Channel=1");
        PluginCommandReturnValue Ptz(PTZModuleCommandParam param) => plugin.HandleGenericCommand(new ModuleCommandParams { ModuleId = ptzId, PtzModuleCommandParam = param });
        string[] Sent(string operation) => camera.Requests.Where(r => r.StartsWith(operation + " ")).ToArray();

        // Right, down and zoom in at full speed make one continuous move: ONVIF's tilt up and zoom tele are positive.
        Ptz(new PTZModuleCommandParam { OnPanParams = new OnPanParams { Speed = 255 } });
        Ptz(new PTZModuleCommandParam { OnTiltParams = new OnTiltParams { Speed = 255 } });
        Ptz(new PTZModuleCommandParam { OnZoomInOutParams = new OnZoomInOutParams { Speed = -255 } });
        bool FullMove() => Sent("tptz:ContinuousMove").Any(r => r.Contains(">Profile_1<") && r.Contains("<PanTilt x=\"1\" y=\"-1\"") && r.Contains("<Zoom x=\"1\""));
        for (var i = 0; i < 50 && !FullMove(); i++) await Task.Delay(100);
        Assert.True(FullMove(), string.Join(" | ", Sent("tptz:ContinuousMove")));
        Ptz(new PTZModuleCommandParam { OnPanParams = new OnPanParams { Speed = 0 } });
        Ptz(new PTZModuleCommandParam { OnTiltParams = new OnTiltParams { Speed = 0 } });
        Ptz(new PTZModuleCommandParam { OnZoomInOutParams = new OnZoomInOutParams { Speed = 0 } });
        Assert.Contains(">Profile_1<", await WaitForRequest(camera, "tptz:Stop"));

        // Preset 0 is the home position; an unknown preset is ignored; preset 1 is called up by its token.
        Ptz(new PTZModuleCommandParam { OnPrePosCallUpParams = new OnPrePosCallUpParams { Position = 0 } });
        await WaitForRequest(camera, "tptz:GotoHomePosition");
        Assert.Equal(PluginCommandReturnValue.Types.PluginCommandStatus.PccOk, Ptz(new PTZModuleCommandParam { OnPrePosCallUpParams = new OnPrePosCallUpParams { Position = 9 } }).Status);
        Ptz(new PTZModuleCommandParam { OnPrePosCallUpParams = new OnPrePosCallUpParams { Position = 1 } });
        Assert.Contains("<PresetToken xmlns=\"http://www.onvif.org/ver20/ptz/wsdl\">Preset_1<", await WaitForRequest(camera, "tptz:GotoPreset"));

        // Saving beyond the camera's 16 presets sends nothing; saving 2 names it "2" and the camera's new token is called up.
        Ptz(new PTZModuleCommandParam { OnPrePosSaveParams = new OnPrePosSaveParams { Position = 17 } });
        Ptz(new PTZModuleCommandParam { OnPrePosSaveParams = new OnPrePosSaveParams { Position = 2 } });
        for (var i = 0; i < 50 && !Sent("tptz:GotoPreset").Any(r => r.Contains(">Preset_2<")); i++)
        {
            Ptz(new PTZModuleCommandParam { OnPrePosCallUpParams = new OnPrePosCallUpParams { Position = 2 } });
            await Task.Delay(100);
        }
        Assert.Contains(">2</PresetName>", Assert.Single(Sent("tptz:SetPreset")));
        Assert.Contains(Sent("tptz:GotoPreset"), r => r.Contains(">Preset_2<"));
        Assert.All(Sent("tptz:GotoPreset"), r => Assert.Matches(">Preset_[12]<", r));
        ((IDisposable)plugin).Dispose();
    }

    [Fact]
    public async Task ImageModuleFromTheSettingsGetsPtzAndMetadataSubmodulesAndPushesTheClipFrames()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var imageId = Guid.NewGuid();
        var sent = new System.Collections.Concurrent.ConcurrentQueue<PluginCommandWrapper>();
        var pushed = new System.Collections.Concurrent.ConcurrentQueue<PluginCommandWrapper>();
        var (plugin, _) = CreatePlugin(camera, imageId, c => { sent.Enqueue(c); return Task.FromResult(new PluginCommandReturnValue()); },
            c => { pushed.Enqueue(c); return Task.CompletedTask; });
        // As the loader does after creating an instance: the settings' channel names the image module.
        await plugin.UpdatePluginSettings(new UpdatePluginSettingsParams { UpdatedSettings = Settings(camera, imageId) });

        var created = sent.Select(c => c.ModuleCommandParams?.BaseModuleCommandParam?.NotifyModuleCreatedParams).ToList();
        var image = Assert.Single(created, c => c?.ModuleType == "IImageModule");
        Assert.Equal(["IMetadataModule", "IPTZModule"], image!.Submodules.GetValue().Values.Order());
        Assert.Contains(created, c => c?.ModuleType == "IPTZModule");

        for (var i = 0; i < 50 && !sent.Any(c => c.ModuleCommandParams?.ImageModuleCommandParam?.StreamTaskResponseParams?.StreamId?.GetValue() is { } id && id != Guid.Empty); i++)
        {
            plugin.HandleGenericCommand(new ModuleCommandParams
            {
                ModuleId = imageId,
                ImageModuleCommandParam = new ImageModuleCommandParam
                {
                    HandleStreamTaskParams = new HandleStreamTaskParams { ImageResolution = new ImageResolution { Width = 64, Height = 48 }, StreamTask = new StreamTask { StreamTag = "live" } }
                }
            });
            await Task.Delay(100);
        }
        var streamId = sent.Select(c => c.ModuleCommandParams?.ImageModuleCommandParam?.StreamTaskResponseParams).Last(r => r?.StreamTag == "live")!.StreamId;
        Assert.NotEqual(Guid.Empty, streamId.GetValue());
        // The stream task started the chosen stream; the core's start right after it changes nothing.
        plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = imageId,
            ImageModuleCommandParam = new ImageModuleCommandParam { StartImageStreamParams = new StartImageStreamParams { StreamId = streamId } }
        });
        for (var i = 0; i < 50 && pushed.Count(c => c.ModuleCommandParams?.ImageModuleCommandParam?.NewImageCommandParam != null) < 3; i++) await Task.Delay(100);
        var frames = pushed.Select(c => c.ModuleCommandParams?.ImageModuleCommandParam?.NewImageCommandParam).Where(f => f != null).ToList();
        Assert.True(frames.Count >= 3, $"{frames.Count} frames");
        Assert.All(frames, f => Assert.Equal(ImageCodecType.H264, f!.Codec));
        Assert.Equal(FrameType.I, frames[0]!.FrameType);

        // Stopping the stream disposes its streamer: no more frames come.
        plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = imageId,
            ImageModuleCommandParam = new ImageModuleCommandParam { StopImageStreamParams = new StopImageStreamParams { StreamId = streamId } }
        });
        int Frames() => pushed.Count(c => c.ModuleCommandParams?.ImageModuleCommandParam?.NewImageCommandParam != null);
        await Task.Delay(300);
        var count = Frames();
        await Task.Delay(500);
        Assert.Equal(count, Frames());

        // A channel without image module removes the module and the submodules made for it; the camera's IO module stays.
        await plugin.UpdatePluginSettings(new UpdatePluginSettingsParams { UpdatedSettings = $$"""{"ChannelSettings":{"0":{"ImageModuleId":"{{Guid.Empty}}"} } }""" });
        Assert.Equal("IIOModule", Assert.Single(plugin.GetInstanceDescriptor().Modules).ModuleType);
        ((IDisposable)plugin).Dispose();
    }

    [Fact]
    public async Task ImageStreamStoppedRightAfterItsStreamTaskStartedItStopsAtOnce()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var imageId = Guid.NewGuid();
        var sent = new System.Collections.Concurrent.ConcurrentQueue<PluginCommandWrapper>();
        var (plugin, _) = CreatePlugin(camera, imageId, c => { sent.Enqueue(c); return Task.FromResult(new PluginCommandReturnValue()); });
        // The channel streams individually and ignores storage: its storage task is dropped, its live task served.
        var settings = Settings(camera, imageId).Replace("\"HeadId\":0", "\"HeadId\":0,"
            + $"\"StreamingBehaviour\":{(int)MeldaTro.Api.Enums.PluginStreamingBehaviour.Individually},\"MergeBehaviour\":{(int)MeldaTro.Api.Enums.PluginMergeBehaviour.IgnoreStorage}");
        await plugin.UpdatePluginSettings(new UpdatePluginSettingsParams { UpdatedSettings = settings });
        Models.Uuid? StreamId(string tag = "live") => sent.Select(c => c.ModuleCommandParams?.ImageModuleCommandParam?.StreamTaskResponseParams)
            .LastOrDefault(r => r?.StreamTag == tag && r.StreamId?.GetValue() != Guid.Empty)?.StreamId;
        plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = imageId,
            ImageModuleCommandParam = new ImageModuleCommandParam
            {
                HandleStreamTaskParams = new HandleStreamTaskParams { ImageResolution = new ImageResolution { Width = 64, Height = 48 }, StreamTask = new StreamTask { StreamTag = "storage" } }
            }
        });

        // The stream task starts the stream; the stop follows within the streamer's 1.2 s start-up delay.
        for (var i = 0; i < 50 && StreamId() == null; i++)
        {
            plugin.HandleGenericCommand(new ModuleCommandParams
            {
                ModuleId = imageId,
                ImageModuleCommandParam = new ImageModuleCommandParam
                {
                    HandleStreamTaskParams = new HandleStreamTaskParams { ImageResolution = new ImageResolution { Width = 64, Height = 48 }, StreamTask = new StreamTask { StreamTag = "live" } }
                }
            });
            await Task.Delay(100);
        }
        Assert.NotNull(StreamId());
        Assert.Null(StreamId("storage"));
        var stop = Task.Run(() => plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = imageId,
            ImageModuleCommandParam = new ImageModuleCommandParam { StopImageStreamParams = new StopImageStreamParams { StreamId = StreamId() } }
        }));
        await stop.WaitAsync(TimeSpan.FromSeconds(5));
        ((IDisposable)plugin).Dispose();
    }

    [Fact]
    public async Task StreamTasksUnderMergeBehavioursAreAnsweredInTheirOwnTagAndMerged()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var sent = new System.Collections.Concurrent.ConcurrentQueue<PluginCommandWrapper>();
        var pushed = new System.Collections.Concurrent.ConcurrentQueue<PluginCommandWrapper>();
        async Task<(IRemotePlugin, Guid)> Plugin(MeldaTro.Api.Enums.PluginMergeBehaviour merge)
        {
            var imageId = Guid.NewGuid();
            var (plugin, _) = CreatePlugin(camera, imageId, c => { sent.Enqueue(c); return Task.FromResult(new PluginCommandReturnValue()); },
                c => { pushed.Enqueue(c); return Task.CompletedTask; });
            await plugin.UpdatePluginSettings(new UpdatePluginSettingsParams { UpdatedSettings = Settings(camera, imageId).Replace("\"HeadId\":0", "\"HeadId\":0,"
                + $"\"StreamingBehaviour\":{(int)MeldaTro.Api.Enums.PluginStreamingBehaviour.Individually},\"MergeBehaviour\":{(int)merge}") });
            return (plugin, imageId);
        }
        void Request(IRemotePlugin plugin, Guid imageId, string tag, int width, int height) => plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = imageId,
            ImageModuleCommandParam = new ImageModuleCommandParam
            {
                HandleStreamTaskParams = new HandleStreamTaskParams { ImageResolution = new ImageResolution { Width = width, Height = height }, StreamTask = new StreamTask { StreamTag = tag } }
            }
        });
        async Task<bool> Answered(string tag)
        {
            for (var i = 0; i < 50; i++, await Task.Delay(100))
                if (sent.Any(c => c.ModuleCommandParams?.ImageModuleCommandParam?.StreamTaskResponseParams is { } r && r.StreamTag == tag && r.StreamId.GetValue() != Guid.Empty)) return true;
            return false;
        }

        // IgnoreAndDowngrade serves a live task from the storage stream and answers it as live.
        var (downgrading, downgradingId) = await Plugin(MeldaTro.Api.Enums.PluginMergeBehaviour.IgnoreAndDowngrade);
        Request(downgrading, downgradingId, "live", 64, 48);
        Assert.True(await Answered("live"));
        ((IDisposable)downgrading).Dispose();

        // MergeBothStreams serves the live task from the storage stream and keeps it, so the storage
        // stream goes on when storage alone is switched off.
        var (merging, mergingId) = await Plugin(MeldaTro.Api.Enums.PluginMergeBehaviour.MergeBothStreams);
        Request(merging, mergingId, "live", 64, 48);
        Assert.True(await Answered("live"));
        int Frames() => pushed.Count(c => c.ModuleCommandParams?.ImageModuleCommandParam?.NewImageCommandParam != null);
        for (var i = 0; i < 50 && Frames() < 3; i++) await Task.Delay(100);
        Request(merging, mergingId, "storage", -1, -1);
        await Task.Delay(300);
        var count = Frames();
        await Task.Delay(1000);
        Assert.True(Frames() > count, $"{Frames()} frames");
        ((IDisposable)merging).Dispose();
    }

    [Fact]
    public async Task LoaderValidatesConnectionSettingsWithTheHanwhaFeedbackChannel()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var loader = CreateLoader(out var services);
        var handler = new MeldaTro.MainModule.PluginCommands.PluginCommandHandler(loader, services.GetRequiredService<ILoggerFactory>(),
            _ => Task.FromResult(new PluginCommandReturnValue()), _ => Task.CompletedTask);
        Task<PluginCommandReturnValue> Validate(string type, string password) => handler.ValidateSettings(new ValidateSettingsParams
        {
            PluginType = type,
            Section = SettingsSection.ConnectionSettings,
            Settings = $$$"""{"DeviceSettings":{"ConnectionSettings":{"Host":"127.0.0.1","Port":{{{camera.HttpPort}}},"RTSPPort":{{{camera.RtspPort}}},"User":"admin","PassEnc":"{{{password}}}"} } }"""
        });

        var feedback = (await Validate("Hanwha", "secret")).ReturnValueCameraFeedback.ConnectionSettings;
        Assert.Equal(ConnectionSettingsFeedback.Types.CameraConnectionStatus.CameraConnectionStatusConnected, feedback.Status);
        Assert.Equal(1, feedback.CameraHeads);
        var head = Assert.Single(feedback.CameraHeadInformation);
        // The preview is the camera's snapshot JPEG, base64.
        Assert.Equal([0xff, 0xd8], Convert.FromBase64String(head.PreviewImage)[..2]);

        feedback = (await Validate("Hanwha", "wrong")).ReturnValueCameraFeedback.ConnectionSettings;
        Assert.Equal(ConnectionSettingsFeedback.Types.CameraConnectionStatus.CameraConnectionStatusInvalidCredentials, feedback.Status);
        Assert.Contains("Invalid credentials", feedback.ErrorMessages.Value);

        Assert.Equal(PluginCommandReturnValue.Types.PluginCommandStatus.PluginNotFound, (await Validate("NoSuchPlugin", "secret")).Status);
    }

    [Fact]
    public async Task IoModuleReportsTheCameraInputAndSetsItsRelay()
    {
        await using var camera = new Camera("admin", "secret");
        await camera.StartAsync();
        var sent = new System.Collections.Concurrent.ConcurrentQueue<PluginCommandWrapper>();
        var imageId = Guid.NewGuid();
        var (plugin, _) = CreatePlugin(camera, imageId, c => { sent.Enqueue(c); return Task.FromResult(new PluginCommandReturnValue()); });
        // The plugin makes its IO module with the settings, once, and tells the core of it.
        await plugin.UpdatePluginSettings(new UpdatePluginSettingsParams { UpdatedSettings = Settings(camera, imageId) });
        await plugin.UpdatePluginSettings(new UpdatePluginSettingsParams { UpdatedSettings = Settings(camera, imageId) });
        var ioId = Assert.Single(sent.Where(c => c.ModuleCommandParams?.BaseModuleCommandParam?.NotifyModuleCreatedParams?.ModuleType == "IIOModule")
            .Select(c => c.ModuleCommandParams.ModuleId).Distinct());

        for (var i = 0; i < 50 && !sent.Any(c => c.ModuleCommandParams?.IoModuleCommandParam?.OnDigitalInputChangedParams?.InputState == DigitalInputState.High); i++)
        {
            camera.RaiseDigitalInput(true);
            await Task.Delay(200);
        }
        Assert.Contains(sent, c => c.ModuleCommandParams?.IoModuleCommandParam?.OnDigitalInputChangedParams?.InputState == DigitalInputState.High);

        plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = ioId,
            IoModuleCommandParam = new IOModuleCommandParam { OnSetDigitalOutputParams = new OnSetDigitalOutputParams { OutputId = 0, OutputState = DigitalOutputState.Close } }
        });
        Assert.Contains("closed", await WaitForRequest(camera, "SetRelayOutputSettings"));
        // an output the camera does not have has no state
        Assert.Equal(DigitalOutputState.UnknownOutputState, plugin.HandleGenericCommand(new ModuleCommandParams
        {
            ModuleId = ioId,
            IoModuleCommandParam = new IOModuleCommandParam { OnGetOutputStateParams = new OnGetOutputStateParams { OutputId = 7 } }
        }).ReturnValueOutputState);
        ((IDisposable)plugin).Dispose();
    }
}
