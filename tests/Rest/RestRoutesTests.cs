using System.Reflection;
using System.Text.Json.Nodes;
using Alvezo.Apis.RemotePluginManagement;
using MeldaTro.Api.Interfaces;
using MeldaTro.Gateway.Api.Results;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Controllers;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.SelroLix.Service;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging.Abstractions;
using Models.PluginLoader;
using OneOf;
using PluginLoader;
using RemotePluginGateway.Controllers;
using RemotePluginGateway.Database;
using RemotePluginGateway.Service;
using UpdatePluginSettingsResult = Alvezo.Apis.RemotePluginManagement.UpdatePluginSettingsResult;

namespace BackEnd.Tests.Rest;

/// <summary>
/// The REST API's controllers over the gateway's own services and an in-memory LiteDB, with one connected loader
/// (a Hanwha type) and the core answering as the stand-in does: no serials, its own saved setup imported.
/// </summary>
[Collection("Gateway database")]
public class RestRoutesTests : IDisposable
{
    static readonly Guid LoaderId = Guid.NewGuid(), PluginId = Guid.NewGuid(), ModuleId = Guid.NewGuid(), Unknown = Guid.NewGuid();
    const string Factory = "HanwhaPlugin.HanwhaPluginProvider";

    // The core: no serials (its licence), configuration and global data kept from the last push, a lock it grants.
    public class Core : DispatchProxy
    {
        public HardwareSetup Setup = new();
        public bool Locked;
        protected override object? Invoke(MethodInfo? m, object?[]? a) => m!.Name switch
        {
            nameof(IGCoreApi.EnumerateHardwareInfosAsync) => new ValueTask<OneOf<IEnumerable<GetHardwareInfoResultItem>, Unavailable>>(Array.Empty<GetHardwareInfoResultItem>()),
            nameof(IGCoreApi.ReadConfigurationAsync) => new ValueTask<OneOf<HardwareSetup, Unavailable>>(Setup),
            nameof(IGCoreApi.ApplyConfigurationAsync) => new ValueTask<bool>((Setup = (HardwareSetup)a![0]!) != null),
            nameof(IGCoreApi.LockSelroLixSetupAsync) => new ValueTask<bool>(Locked = true),
            nameof(IGCoreApi.UnlockSelroLixSetupAsync) => new ValueTask<bool>(!(Locked = false)),
            nameof(IGCoreApi.ReadAllGlobalData) => new ValueTask<KeyValuePair<string, byte[]>[]>([]),
            nameof(IGCoreApi.ClearGlobalData) => new ValueTask<bool>(true),
            _ => ValueTask.CompletedTask
        };
    }

    // One connected loader: its registration parameters, and the settings validation it answers.
    public class Loader : DispatchProxy
    {
        public PluginCommandWrapper? LastCommand;
        protected override object? Invoke(MethodInfo? m, object?[]? a)
        {
            switch (m!.Name)
            {
                case "get_Id": return LoaderId;
                case "get_Parameters":
                    return new RegisterParameters
                    {
                        Name = "loader", ClientVersion = new Models.Version { Display = "1.0.0.0" },
                        PluginTypes = new RemotePluginInfoListWrapper { Value = { new RemotePluginInfo
                        {
                            DisplayName = "Hanwha", FactoryName = Factory, UiApp = "hanwha-ui", UiModule = "./Module", Version = new Models.Version { Display = "1.0.0.0" },
                            Channels = new PluginChannels { MaxInstances = 16, MaxImageModules = 2 },
                            DefaultSettings = """{"DeviceSettings":{"ConnectionSettings":{"Host":"","Port":80}},"ChannelSettings":{"0":{"HeadId":0}}}"""
                        } } }
                    };
                case nameof(IPluginLoaderClient.SendCommandAsync):
                    LastCommand = (PluginCommandWrapper)a![0]!;
                    return Task.FromResult(new PluginCommandReturnValue { Status = PluginCommandReturnValue.Types.PluginCommandStatus.Ok, ReturnValueCameraFeedback = new ReturnValueCameraFeedback() });
            }
            return null;
        }
    }

    class Clients(IPluginLoaderClient client) : IPluginLoaderClientManager
    {
        public event ClientConnectedEventHandler? OnBeforeClientConnected;
        public event ClientConnectedEventHandler? OnClientConnected;
        public event ClientDisconnectedEventHandler? OnClientDisconnected;
        public event ClientDisconnectedEventHandler? OnBeforeClientDisconnected;
        public IReadOnlyList<KeyValuePair<Guid, IPluginLoaderClient>> ConnectedClients => [new(client.Id, client)];
        public IPluginLoaderClient ClientConnected(Guid id, RegisterParameters parameters)
        {
            OnBeforeClientConnected?.Invoke(client, false);
            OnClientConnected?.Invoke(client, false);
            return client;
        }
        public bool TryGetPluginLoaderClient(Guid id, out IPluginLoaderClient? c) => (c = id == client.Id ? client : null) != null;
        public void Unused() { OnClientDisconnected?.Invoke(client); OnBeforeClientDisconnected?.Invoke(client); }
    }

    class Entry : RemotePluginGateway.API.Service.IHistoryEntry { public DateTimeOffset Time => DateTimeOffset.UtcNow; }

    readonly UnitTestDataService _data = new();
    readonly IGCoreApi _core = DispatchProxy.Create<IGCoreApi, Core>();
    readonly IPluginLoaderClient _loader = DispatchProxy.Create<IPluginLoaderClient, Loader>();
    readonly SetupConverterService _setup;
    readonly HistoryService _history;
    readonly PluginsApiController _plugins;
    readonly ModulesApiController _modules;
    readonly MediaChannelsApiController _media;
    readonly PluginLoaderService _loaders;
    readonly IHttpContextAccessor _http = new HttpContextAccessor { HttpContext = new DefaultHttpContext() };

    public RestRoutesTests()
    {
        var clients = new Clients(_loader);
        _loaders = new PluginLoaderService(clients);
        clients.ClientConnected(LoaderId, _loader.Parameters);
        _setup = new SetupConverterService(_data, NullLogger<SetupConverterService>.Instance);
        _history = new HistoryService(_data, _core, _setup, NullLogger<HistoryService>.Instance);
        var settings = new PluginSettingsService(_data, _loaders, clients);
        var media = new MediaChannelService(_data);
        var modules = new ModulesService(_data, settings, media);
        _plugins = new PluginsApiController(new PluginService(_data, new PluginSerialProvider(_core, _data), _loaders, modules), settings, _loaders);
        _modules = new ModulesApiController(modules);
        _media = new MediaChannelsApiController(media);

        // The core's own saved setup, as its NotifySetupChanged hands it over: one licensed plugin with its image module.
        ((Core)(object)_core).Setup = new HardwareSetup
        {
            Nodes = { new HardwareNode
            {
                Id = PluginId, LoaderId = LoaderId, FactoryName = Factory, TypeName = "Hanwha", Serial = $"{LoaderId:D}_{Factory} 1", DisplayName = "Cam", MaxImageModules = 2,
                DeviceSettingsJson = """{"ConnectionSettings":{"Host":"127.0.0.1","Port":80,"User":"admin","PassEnc":"secret"},"IndividualSettings":{"Zoom":3}}""",
                Modules = { new HardwareModule { PluginId = PluginId, ModuleId = ModuleId, LocalId = 0, Type = MeldaTro.Gateway.Protobuf.PluginModuleType.Image, DisplayName = "Cam 001", ChannelSettingsJson = """{"HeadId":0}""" } }
            } },
            MediaChannels = { new MediaChannel { ChannelId = Guid.NewGuid(), ModuleId = ModuleId, GlobalId = 101, LocalId = 1, DisplayName = "Cam 001", Active = true } }
        };
        Assert.True(_history.ReadSetupFromSelroLixAsync().Result);
    }

    public void Dispose() => _data.Dispose();

    static T Body<T>(IActionResult result) => (T)((ObjectResult)result).Value!;

    [Fact]
    public async Task Plugins_CreateAnswersTheLicenceOverflow_ImportedPluginsAreListedEditedAndDeleted()
    {
        // The core hands out no serial: a new plugin is refused with the type's instance limit, alone or in bulk.
        var created = await _plugins.CreatePluginAsync(LoaderId, new CreatePluginRequestDto { Type = "Hanwha", Name = "new" });
        Assert.Equal(CreatePluginResult.ResultType.PluginInstanceLimitExceeded, created.Type);
        Assert.Equal(16, Body<ErrorResponseDto>(created.ActualResult).Body!.MaxCount);
        Assert.Equal(CreatePluginResult.ResultType.BadRequest, (await _plugins.CreatePluginAsync(LoaderId, null)).Type);
        Assert.Equal(CreatePluginResult.ResultType.PluginLoaderNotFound, (await _plugins.CreatePluginAsync(Unknown, new CreatePluginRequestDto { Type = "Hanwha" })).Type);
        var bulk = await _plugins.CreatePluginBulkAsync([new() { PluginLoaderId = LoaderId, Type = "Hanwha" }, new() { PluginLoaderId = Unknown, Type = "Hanwha" }]);
        Assert.Equal(CreatePluginBulkResult.ResultType.NotAllPluginsCreated, bulk.Type);
        Assert.Equal([ErrorStatusDto.OVERFLOW, ErrorStatusDto.NOTFOUND], Body<PluginBulkErrorResponseDto>(bulk.ActualResult).Errors.Select(e => e.Status));
        Assert.Single(_data.PluginsRepository.All());

        var all = await _plugins.GetAllPluginsAsync(SortingOrderDto.ascending, LoaderId);
        Assert.Equal("Cam", Assert.Single(Body<List<PluginDto>>(all.ActualResult)).Name);
        Assert.Equal(GetPluginResult.ResultType.PluginNotFound, (await _plugins.GetPluginAsync(Unknown)).Type);

        // Settings come back with the password held back and the individual settings as plain JSON.
        var settings = Body<PluginSettingsDto>((await _plugins.GetPluginSettingsAsync(PluginId)).ActualResult);
        Assert.Null(settings.DeviceSettings.ConnectionSettings.Password);
        Assert.Equal(3, settings.DeviceSettings.IndividualSettings!["Zoom"]!.GetValue<long>());
        settings.DeviceSettings.Essentials!.PluginName = "Lobby";
        var updated = await _plugins.UpdatePluginSettingsAsync(PluginId, settings);
        Assert.Equal(UpdatePluginSettingsResult.ResultType.SettingsUpdated, updated.Type);
        Assert.Equal("Lobby 001", Body<PluginSettingsDto>(updated.ActualResult).ChannelSettings.Single().Name);
        Assert.Equal(UpdatePluginSettingsResult.ResultType.PluginNotFound, (await _plugins.UpdatePluginSettingsAsync(Unknown, settings)).Type);
        Assert.Equal(UpdatePluginSettingsResult.ResultType.BadRequest, (await _plugins.UpdatePluginSettingsAsync(PluginId, null)).Type);

        // Validation goes to the loader with the stored password (a null one kept it).
        Assert.Equal(ValidateSettingsByIDResult.ResultType.ValidationSucceeded, (await _plugins.ValidateSettingsByIDAsync(PluginId, SettingsSectionDto.ConnectionSettings)).Type);
        var sent = JsonNode.Parse(((Loader)(object)_loader).LastCommand!.ValidateSettingsParams.Settings)!;
        Assert.Equal("secret", (string?)sent["DeviceSettings"]!["ConnectionSettings"]!["PassEnc"]);
        Assert.Equal(ValidateSettingsResult.ResultType.PluginTypeNotFound, (await _plugins.ValidateSettingsAsync(Unknown, "Hanwha", SettingsSectionDto.ConnectionSettings, settings)).Type);

        var partial = await _plugins.DeletePluginsAsync([PluginId, Unknown]);
        Assert.Equal(DeletePluginsResult.ResultType.PartialSuccess, partial.Type);
        Assert.Equal([Unknown], Body<ErrorResponseDto>(partial.ActualResult).Body!.NotFound);
        Assert.Empty(_data.ModulesRepository.FindByPluginId(PluginId));
        Assert.Equal(DeletePluginResult.ResultType.PluginNotFound, (await _plugins.DeletePluginAsync(PluginId)).Type);
    }

    [Fact]
    public async Task Modules_CreateUpToTheImageModuleLimit_ListGetDelete()
    {
        var created = await _modules.CreateModuleAsync(PluginId, ModuleTypeDto.IO);
        Assert.Equal(CreateModuleResult.ResultType.Created, created.Type);
        Assert.Equal(1, Body<PluginModuleDto>(created.ActualResult).LocalId);
        Assert.Equal(CreateModuleResult.ResultType.ModuleLimitExceeded, (await _modules.CreateModuleAsync(PluginId, ModuleTypeDto.IMAGE)).Type);
        Assert.Equal(CreateModuleResult.ResultType.PluginNotFound, (await _modules.CreateModuleAsync(Unknown, ModuleTypeDto.IO)).Type);

        var bulk = await _modules.CreateModuleBulkAsync([new() { PluginId = PluginId, ModuleType = ModuleTypeDto.PTZ }, new() { PluginId = Unknown, ModuleType = ModuleTypeDto.IO }]);
        Assert.Equal(CreateModuleBulkResult.ResultType.NotAllModulesCreated, bulk.Type);
        Assert.Equal([ErrorStatusDto.ModuleLimitExceededError, ErrorStatusDto.PluginNotFoundError], Body<ModuleBulkErrorResponseDto>(bulk.ActualResult).Errors.Select(e => e.Status));
        Assert.Equal(CreateModuleBulkResult.ResultType.BadRequest, (await _modules.CreateModuleBulkAsync(null)).Type);

        Assert.Equal(2, Body<List<PluginModuleDto>>((await _modules.GetAllModulesAsync(PluginId, null)).ActualResult).Count);
        Assert.Equal("Cam 001", Body<PluginModuleDto>((await _modules.GetModuleAsync(ModuleId)).ActualResult).Name);
        Assert.Equal(GetModuleResult.ResultType.ModuleNotFound, (await _modules.GetModuleAsync(Unknown)).Type);
        Assert.Equal(DeleteModuleResult.ResultType.Deleted, (await _modules.DeleteModuleAsync(Body<PluginModuleDto>(created.ActualResult).Id)).Type);
        Assert.Equal(DeleteModuleResult.ResultType.ModuleNotFound, (await _modules.DeleteModuleAsync(Unknown)).Type);
    }

    [Fact]
    public async Task MediaChannels_CreateBulkUpdateGetDelete()
    {
        var created = await _media.CreateMediaChannelAsync(new MediaChannelInfoDto { Name = "free", Source = null });
        Assert.Equal(1, Body<MediaChannelDto>(created.ActualResult).Globalnumber);
        Assert.Equal(CreateMediaChannelResult.ResultType.SourceNotFound, (await _media.CreateMediaChannelAsync(new MediaChannelInfoDto { Name = "x", Source = Unknown })).Type);
        Assert.Equal(CreateMediaChannelResult.ResultType.BadRequest, (await _media.CreateMediaChannelAsync(null!)).Type);
        var bulk = await _media.CreateMediaChannelBulkAsync([new() { Name = "b" }, new() { Name = "x", Source = Unknown }]);
        Assert.Equal(CreateMediaChannelBulkResult.ResultType.NotAllMediaChannelsCreated, bulk.Type);
        Assert.Equal(2, Body<MediaChannelBulkErrorResponseDto>(bulk.ActualResult).SucceededMediaChannels.Single().Globalnumber);

        // Taking the imported channel's module moves the link to the updated channel.
        var put = await _media.UpdateMediaChannelAsync(1, new MediaChannelInfoDto { Name = "door", Source = ModuleId, Fps = FpsDto.Eia, Active = true });
        Assert.Equal(UpdateMediaChannelResult.ResultType.Updated, put.Type);
        Assert.Equal(Guid.Empty, Body<MediaChannelDto>((await _media.GetMediaChannelAsync(101)).ActualResult).Source);
        // its frame rate goes with it into the setup pushed to the core
        Assert.Equal(MeldaTro.Gateway.Protobuf.Internal.FpsType._30, _setup.ExportToSelroLixSetup().hardwareSetup.MediaChannels.Single(c => c.GlobalId == 1).Fps);
        Assert.Equal(UpdateMediaChannelResult.ResultType.MediaChannelNotFound, (await _media.UpdateMediaChannelAsync(999, new MediaChannelInfoDto { Name = "x" })).Type);
        var bulkPut = await _media.UpdateMediaChannelBulkAsync([new() { Globalnumber = 2, Name = "b2" }, new() { Globalnumber = 998, Name = "x" }]);
        Assert.Equal(UpdateMediaChannelBulkResult.ResultType.NotAllMediaChannelsUpdated, bulkPut.Type);
        Assert.Equal(ErrorStatusDto.MediaChannelNotFound, Body<MediaChannelBulkErrorResponseDto>(bulkPut.ActualResult).Errors.Single().Status);

        Assert.Single(Body<List<MediaChannelDto>>((await _media.GetAllMediaChannelsAsync(PluginId)).ActualResult));
        Assert.Equal(3, Body<List<MediaChannelDto>>((await _media.GetAllMediaChannelsAsync(null)).ActualResult).Count);
        Assert.Equal(DeleteMediaChannelResult.ResultType.Deleted, (await _media.DeleteMediaChannelAsync(2)).Type);
        Assert.Equal(DeleteMediaChannelResult.ResultType.MediaChannelNotFound, (await _media.DeleteMediaChannelAsync(2)).Type);
        Assert.Equal(GetMediaChannelResult.ResultType.MediaChannelNotFound, (await _media.GetMediaChannelAsync(2)).Type);
    }

    [Fact]
    public async Task PluginLoaders_MuiConfigAndVersions()
    {
        var controller = new PluginLoadersApiController(_loaders);
        Assert.Equal(LoaderId, Assert.Single(Body<List<PluginLoaderDto>>((await controller.GetConnectedPluginLoadersAsync()).ActualResult)).Id);
        Assert.Equal("Hanwha", Assert.Single(Body<List<PluginTypeDto>>((await controller.GetPluginLoaderPluginTypesAsync(LoaderId)).ActualResult)).Name);
        Assert.Equal(GetPluginLoaderPluginTypesResult.ResultType.PluginLoaderNotFound, (await controller.GetPluginLoaderPluginTypesAsync(Unknown)).Type);

        _http.HttpContext!.Request.Scheme = "https";
        _http.HttpContext.Request.Host = new HostString("127.0.0.1", 15333);
        var config = Body<List<Alvezo.Apis.MicroUiConfig.PluginProviderConfig>>((await new MuiApiController(_http, _loaders).GetConfigAsync()).ActualResult);
        Assert.Equal($"https://127.0.0.1:15333/plugin-loader/{LoaderId}/files/hanwha-ui/", Assert.Single(config).Url);

        // The REST API's version is the one of its generated package, remote-plugin-management.
        var versions = Body<Alvezo.Apis.SystemInfoData.SystemVersion>((await new VersionsApiController().GetVersionAsync()).ActualResult);
        Assert.Equal("1.0.0", versions.APIversion);
        Assert.Equal("1.0.0", versions.Gateway);
    }

    [Fact]
    public async Task History_PushesToTheCore_ResetNeedsTheLastToken_EditModeTakesTheCoresLock()
    {
        var edit = new SetupEditModeApi(new SetupLockService(_core, _history), _http);
        Assert.False(Body<bool>((await edit.HasEditModeAccessAsync(default)).ActualResult));
        Assert.Equal(RequestEditModeChangeResult.ResultType.SetupIsInUse, (await edit.RequestEditModeChangeAsync(false, default)).Type);
        Assert.Equal(RequestEditModeChangeResult.ResultType.Updated, (await edit.RequestEditModeChangeAsync(true, default)).Type);
        Assert.True(((Core)(object)_core).Locked);

        var history = new HistoryApiController(_history);
        await _modules.CreateModuleAsync(PluginId, ModuleTypeDto.IO);
        _history.AddEntry(new Entry()); // what the history operation feature adds after a change
        Assert.True(Body<HasPendingChanges200ResponseDto>((await history.HasPendingChangesAsync()).ActualResult).HasChanges);
        Assert.Equal(PushPendingChangesResult.ResultType.AllPendingChangesSent, (await history.PushPendingChangesAsync()).Type);
        Assert.Equal(2, ((Core)(object)_core).Setup.Nodes.Single().Modules.Count);
        Assert.False(Body<HasPendingChanges200ResponseDto>((await history.HasPendingChangesAsync()).ActualResult).HasChanges);

        // A reset reads the core's setup back, and only with the last token handed out.
        await _media.CreateMediaChannelAsync(new MediaChannelInfoDto { Name = "unpushed" });
        var first = Body<GetPendingsChangeDeleteToken200ResponseDto>((await history.GetPendingsChangeDeleteTokenAsync()).ActualResult).Token;
        var last = Body<GetPendingsChangeDeleteToken200ResponseDto>((await history.GetPendingsChangeDeleteTokenAsync()).ActualResult).Token;
        Assert.Equal(ResetAllPendingChangesResult.ResultType.TokenIsInvalid, (await history.ResetAllPendingChangesAsync(first)).Type);
        Assert.Equal(ResetAllPendingChangesResult.ResultType.AllPendingChangesReset, (await history.ResetAllPendingChangesAsync(last)).Type);
        Assert.Single(_data.MediaChannelRepository.All());

        Assert.Equal(RequestEditModeChangeResult.ResultType.Updated, (await edit.RequestEditModeChangeAsync(false, default)).Type);
        Assert.False(((Core)(object)_core).Locked);
    }
}
