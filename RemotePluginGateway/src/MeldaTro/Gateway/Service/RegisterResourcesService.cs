/*
 * Publishes the gateway's plugin instances and media channels as resources on the hub. Start hooks
 * the hub's connected callback and starts reading the setup without awaiting it. Each connect, and
 * each later setup import, re-sends the full list built from the plugins and media channel
 * repositories in one ConnectResourcesAsync call.
 */
using Alvezo.GHub.Sdk;
using Alvezo.GHub.Sdk.Models;
using Alvezo.GHub.Sdk.Utils;
using Microsoft.Extensions.Logging;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;

namespace MeldaTro.Gateway.Service;

public class RegisterResourcesService
{
  private readonly IHubConnection hubConnection;
  private readonly ILogger<RegisterResourcesService> logger;
  private readonly IDataService _dataService;
  private readonly ISetupConverterService _setupConverter;
  private readonly ISetupLockService _setupLockService;
  private bool _setupImportedSubscribed;

  public RegisterResourcesService(
      IDataService dataService,
      IHubConnection hubConnection,
      ISetupConverterService setupConverter,
      ISetupLockService setupLockService,
      ILogger<RegisterResourcesService> logger)
  {
    this.hubConnection = hubConnection ?? throw new ArgumentNullException(nameof(hubConnection));
    this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    _dataService = dataService;
    _setupConverter = setupConverter;
    _setupLockService = setupLockService;
  }

  public void Start()
  {
    hubConnection.OnConnected(OnHubConnected);
    // The task is discarded, so Start returns before the setup has been read.
    _ = _setupLockService.ReadSetupIfNotLockedAsync();
  }

  private Task OnHubConnected()
  {
    // The flag keeps reconnects from adding another SetupImported handler, so one import triggers
    // one registration.
    if (!_setupImportedSubscribed)
    {
      // RegisterResources catches and logs its exceptions, so the discarded task does not fault.
      _setupConverter.SetupImported += () => _ = RegisterResources();
      _setupImportedSubscribed = true;
    }

    return RegisterResources();
  }

  private List<ResourceRegistration> GetPluginInstances()
  {
    var instances = _dataService.PluginsRepository.All().ToList();
    var resources = new List<ResourceRegistration>();

    foreach (var i in instances)
    {
      // Null display or factory names become empty strings. Every plugin is parented to the hub
      // connection's ServiceId, tagged as a media source, and carries its type name and loader id.
      resources.Add(new ResourceRegistration
      {
        Name = i.DisplayName ?? string.Empty,
        Description = i.FactoryName ?? string.Empty,
        LocalId = i.Id.ToString(),
        ParentResourceId = hubConnection.ServiceId,
        Tags = new() { GlobalResourceTags.MediaSource.ToString() },
        Attributes = new()
          {
              new("TypeName", i.TypeName ?? string.Empty),
              new("LoaderId", i.LoaderId.ToString())
          }
      });
    }

    return resources;
  }

  private List<ResourceRegistration> GetMediaChannels()
  {
    var instances = _dataService.MediaChannelRepository.All().ToList();
    var resources = new List<ResourceRegistration>();

    foreach (var channel in instances)
    {
      // Channels get both the video and media source tags and expose their global id as an
      // attribute.
      resources.Add(new ResourceRegistration
      {
        Name = channel.DisplayName ?? string.Empty,
        Description = channel.Description ?? string.Empty,
        LocalId = channel.Id.ToString(),
        ParentResourceId = hubConnection.ServiceId,
        Tags = new() { PredefinedResourceTags.Video.ToString(), GlobalResourceTags.MediaSource.ToString() },
        Attributes = new()
          {
              new("GlobalMediaChannelId", channel.GlobalId.ToString()),
          }
      });
    }

    return resources;
  }

  public async Task RegisterResources()
  {
    try
    {
      var resources = GetPluginInstances();
      resources.AddRange(GetMediaChannels());

      // For example, 3 plugins and 2 channels log "Registering 5 resources." and are sent
      // together, plugins first.
      logger.LogInformation($"Registering {resources.Count} resources.");
      await hubConnection.ConnectResourcesAsync(resources);
    }
    catch (Exception ex)
    {
      // Failures, including repository reads, are logged and swallowed, so callers never see an
      // exception from this method.
      logger.LogError(ex, "Resource registration failed. Exception " + ex.Message);
    }
  }
}
