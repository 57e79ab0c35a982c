using System.Reflection;
using Alvezo.Apis.SelrolixActionMapping;
using Alvezo.Metadata;
using MeldaTro.Gateway.Api.SelroLix;
using MeldaTro.Gateway.Protobuf;
using Guid = System.Guid;
using MeldaTro.Gateway.SelroLix;
using MeldaTro.Gateway.SelroLix.MetadataMapping;
using MeldaTro.Gateway.SelroLix.MetadataMapping.Service;
using MeldaTro.Gateway.SelroLix.Service;
using MeldaTro.Metadata;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database.Models;
using RemotePluginGateway.Database;
using RemotePluginGateway.Service;

namespace BackEnd.Tests.EventMapping;

/// <summary>
/// Event mappings: metadata events mapped to the core's actions, and the mapping API (one LiteDB file per test).
/// </summary>
[Collection("Gateway database")]
public class EventMappingTests : IDisposable
{
    // Answers every call with its return type's default (history entries are not looked at here).
    public class Nothing : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? m, object?[]? a) => null;
    }

    // The core: collects the pushed action strings.
    public class Core : DispatchProxy
    {
        public readonly System.Threading.Channels.Channel<string> Actions = System.Threading.Channels.Channel.CreateUnbounded<string>();
        protected override object? Invoke(MethodInfo? m, object?[]? a)
        {
            Actions.Writer.TryWrite((string)a![0]!);
            return ValueTask.FromResult(true);
        }
    }

    private readonly string _dbFile = Path.Combine(Path.GetTempPath(), $"event-mapping-{Guid.NewGuid():N}.db");
    private readonly DataService _data;
    private readonly ActionSchemasService _actions = new();
    private readonly SelroLixActionMappingManager _manager;
    private readonly SelroLixActionMappingService _mappings;
    private readonly EventMappingsApiController _controller;
    private readonly Guid _channel = Guid.NewGuid();

    public EventMappingTests()
    {
        Environment.SetEnvironmentVariable("DB_FILENAME", _dbFile);
        _data = new DataService();
        Environment.SetEnvironmentVariable("DB_FILENAME", null);
        _data.MediaChannelRepository.Create(new DbMediaChannel { Id = _channel, LocalId = 1, GlobalId = 7, DisplayName = "Gate" });
        _actions.SetActionSchemas(new ActionInfosWrapper
        {
            Actions =
            {
                new ActionInfo
                {
                    Name = "VCAEventAIGeneric",
                    Parameters =
                    {
                        new ActionParameterInfo { Name = "Channel", Type = ActionParameterType.Channel },
                        new ActionParameterInfo { Name = "EventName", Type = ActionParameterType.String, EnumValues = { new ActionEnumEntry { Name = "Motion", Value = 3 } } },
                        new ActionParameterInfo { Name = "TimeStamp", Type = ActionParameterType.Timestamp },
                    }
                },
                new ActionInfo { Name = "AlarmOn", Parameters = { new ActionParameterInfo { Name = "Channel", Type = ActionParameterType.Channel } } },
            }
        });
        _manager = new SelroLixActionMappingManager(NullLogger<SelroLixActionMappingManager>.Instance, _actions, new MediaChannelService(_data));
        _mappings = new SelroLixActionMappingService(_data, _manager, DispatchProxy.Create<IHistoryService, Nothing>());
        _controller = new EventMappingsApiController(_mappings, _actions);
    }

    public void Dispose()
    {
        _data.Dispose();
        File.Delete(_dbFile);
    }

    private DataNode.Group Event(string extension)
    {
        var frame = DataNode.CreateGroup();
        frame.GetGroup("source").Set("channel", _channel);
        frame.GetGroup(extension).Set("detected", true);
        frame.GetGroup("time").Set("local", new DateTimeOffset(2026, 5, 17, 11, 9, 49, 502, TimeSpan.FromHours(2)));
        return frame.Build();
    }

    private static T Value<T>(IActionResult result) => (T)((ObjectResult)result).Value!;

    [Fact]
    public async Task EventFrame_IsMappedToAnActionPushedToTheCore()
    {
        _mappings.ApplyCurrentConfig();
        var hub = new InMemoryMetadataHub();
        var core = DispatchProxy.Create<IGCoreApi, Core>();
        new ServiceCollection()
            .AddSingleton<IMetadataSource>(hub)
            .AddSingleton<IGCoreActionMappingManager>(_manager)
            .AddSingleton(core)
            .AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance)
            .BuildServiceProvider()
            .MapActions();

        // The predefined "Motion" mapping.
        await hub.CreateWriter().WriteFrameAsync(new MeldaTro.Metadata.MetadataFrame(Event("motion"), IsEvent: true));

        using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        var action = await ((Core)(object)core).Actions.Reader.ReadAsync(cts.Token);
        Assert.Equal("VCAEventAIGeneric(Channel: {1, 7, \"Gate\"}, EventName: \"Motion\", TimeStamp: \"2026/05/17 11:09:49,502 GMT+02:00\")", action);
    }

    [Fact]
    public async Task MappingMadeThroughTheApi_MapsItsEvent_IsUpdatedAndDeleted()
    {
        var actions = await new SelroLixActionsApiController(_actions).GetSelroLixActionsAsync();
        Assert.Equal(["VCAEventAIGeneric", "AlarmOn"], Value<List<SelroLixAction>>(actions.ActualResult).Select(a => a.Name));

        var created = await _controller.CreateEventMappingAsync(new CreateEventMappingRequest { Action = "AlarmOn", Extensions = ["source", "alarm"], Name = "Gate alarm" });
        Assert.Equal(CreateEventMappingResult.ResultType.OK, created.Type);
        var id = Value<Alvezo.Apis.SelrolixActionMapping.EventMapping>(created.ActualResult).Id;
        Assert.Contains(Value<List<Alvezo.Apis.SelrolixActionMapping.EventMapping>>((await _controller.GetEventMappingsAsync()).ActualResult), m => m.Id == id);

        // Applied (as after a push of the setup), the event of its extension gives the action on the event's channel.
        _mappings.ApplyCurrentConfig();
        Assert.Equal(["AlarmOn(Channel: {1, 7, \"Gate\"})"], await _manager.MapToSelroLixActionStringsAsync(Event("alarm")));

        var updated = await _controller.UpdateEventMappingAsync(id, new EventMappingUpdateData { Name = "Gate alarm", Active = false, Extensions = ["source", "alarm"] });
        Assert.False(Value<Alvezo.Apis.SelrolixActionMapping.EventMapping>(updated.ActualResult).Active);
        Assert.Equal(DeleteEventMappingResult.ResultType.OK, (await _controller.DeleteEventMappingAsync(id)).Type);
        Assert.Equal(GetEventMappingByIdResult.ResultType.NotFound, (await _controller.GetEventMappingByIdAsync(id)).Type);
    }

    [Fact]
    public async Task UnknownIdsAndInvalidMappings_AreRefused()
    {
        var unknown = Guid.NewGuid();
        Assert.Equal(GetEventMappingByIdResult.ResultType.NotFound, (await _controller.GetEventMappingByIdAsync(unknown)).Type);
        Assert.Equal(UpdateEventMappingResult.ResultType.NotFound, (await _controller.UpdateEventMappingAsync(unknown, new EventMappingUpdateData { Name = "x" })).Type);
        Assert.Equal(DeleteEventMappingResult.ResultType.NotFound, (await _controller.DeleteEventMappingAsync(unknown)).Type);
        // A predefined mapping is not deleted either.
        Assert.Equal(DeleteEventMappingsResult.ResultType.NotFound, (await _controller.DeleteEventMappingsAsync([new Guid("{97FCEF9E-6646-488A-AC30-D3DFA99855A0}")])).Type);

        Assert.Equal(CreateEventMappingResult.ResultType.BadRequest, (await _controller.CreateEventMappingAsync(null)).Type);
        Assert.Equal(CreateEventMappingResult.ResultType.InternalServerError, (await _controller.CreateEventMappingAsync(new CreateEventMappingRequest { Action = "NoSuchAction" })).Type);
        var id = Value<Alvezo.Apis.SelrolixActionMapping.EventMapping>((await _controller.CreateEventMappingAsync(new CreateEventMappingRequest { Action = "AlarmOn" })).ActualResult).Id;
        Assert.Equal(UpdateEventMappingResult.ResultType.BadRequest, (await _controller.UpdateEventMappingAsync(id, new EventMappingUpdateData
        {
            Name = "x",
            ParameterMappings = [new ParameterMappings { ActionParameterName = " ", ParameterTemplateValue = "1" }]
        })).Type);
    }
}
