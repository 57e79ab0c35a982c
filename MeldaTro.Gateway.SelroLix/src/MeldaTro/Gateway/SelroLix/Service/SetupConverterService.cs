/*
 * Converts between the stored gateway records and a HardwareSetup message plus global key/data
 * pairs. Export reads plugins, device settings, modules, module settings and media channels from
 * the data service repositories. It writes the settings as JSON strings, with the individual
 * settings nested under an "IndividualSettings" key. Import reverses this: it wipes the store,
 * then recreates global data, media channels, plugins, settings and modules from the message, and
 * finally raises SetupImported. Export leaves out plugins that expect image modules but have none,
 * and unattached channels not created in SelroLix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Google.Protobuf.Collections;
using LiteDB;
using Microsoft.Extensions.Logging;
using MeldaTro.Gateway.Api.Service.Database.Models;
using MeldaTro.Gateway.Protobuf;
using MeldaTro.Gateway.Protobuf.Internal;
using MeldaTro.Gateway.Util;
using MeldaTro.Sdk;
using MeldaTro.Sdk.Utils;
using RemotePluginGateway.API.Service;
using RemotePluginGateway.API.Service.Database;
using RemotePluginGateway.API.Service.Database.Models;
using RemotePluginGateway.Util;
using Guid = System.Guid;


namespace MeldaTro.Gateway.SelroLix.Service
{
    public class SetupConverterService : ISetupConverterService
    {
        private IDataService _dataService;
        private ILogger<SetupConverterService> _logger;

        public SetupConverterService(IDataService dataService, ILogger<SetupConverterService> logger)
        {
            _dataService = dataService;
            _logger = logger;
        }

        /// <summary>
        /// Raised once, at the end of ImportFromSelroLixSetup, after every record has been written;
        /// if an earlier step throws, it is not raised.
        /// </summary>
        public event Action? SetupImported;

        /// <summary>
        /// Builds the setup from the current repositories and returns it together with every global
        /// data entry as key/byte-array pairs, in the order the repository yields them.
        /// </summary>
        public (HardwareSetup hardwareSetup, KeyValuePair<string, byte[]>[] globalData) ExportToSelroLixSetup()
        {
            var setup = new HardwareSetup();
            foreach (var plugin in _dataService.PluginsRepository.All())
            {
                var node = new HardwareNode
                {
                    Id = plugin.Id,
                    LoaderId = plugin.LoaderId,
                    FactoryName = plugin.FactoryName,
                    TypeName = plugin.TypeName,
                    Serial = plugin.Serial,
                    DisplayName = plugin.DisplayName,
                    MaxImageModules = (uint)plugin.MaxImageModules
                };
                var pluginSettings = _dataService.SettingsRepository.FindById(plugin.Id);
                if (pluginSettings != null)
                {
                    // The typed settings become a JSON object, while the individual settings come
                    // back separately as JSON. They are put back under "IndividualSettings" so
                    // import can split them off again.
                    var settings = pluginSettings.DeviceSettings.ToPluginDeviceSettings(out var individualSettingsTypeName, out var individualSettingsJson).GetJsonObject();
                    settings["IndividualSettings"] = individualSettingsJson;
                    node.DeviceSettingsJson = settings.ToJsonString();
                }

                // Sorting by LocalId makes the exported module order deterministic instead of
                // depending on repository order.
                var modules = _dataService.ModulesRepository.FindByPluginId(plugin.Id).ToList().OrderBy(m => m.LocalId);
                foreach (var module in modules)
                {
                    var hardwareModule = new HardwareModule
                    {
                        PluginId = module.PluginId, LocalId = module.LocalId, Type = module.Type.ToProtoModuleType(),
                        UsePtz = module.UsePTZ, DisplayName = module.DisplayName, ModuleId = module.Id,
                        SendMetadata = module.SendMetaData
                    };
                    var moduleSettings = _dataService.PluginModuleSettingsRepository.FindById(module.Id);
                    if (moduleSettings != null)
                    {
                        // Module settings are found by the module's own Id, and their individual
                        // settings are nested the same way as the device settings.
                        var settings = moduleSettings.ToPluginChannelSettings(out var individualSettingsJson).GetJsonObject();
                        settings["IndividualSettings"] = individualSettingsJson;
                        // ImageModuleId is dropped from the JSON because import always sets it
                        // from the module's ModuleId.
                        if (settings.ContainsKey("ImageModuleId"))
                        {
                            settings.Remove("ImageModuleId");
                        }

                        hardwareModule.ChannelSettingsJson = settings.ToJsonString();
                    }

                    node.Modules.Add(hardwareModule);
                }
                
                // Remove plugin if it has no image modules without subsequent errors when loading:
                if (plugin.MaxImageModules > 0 && node.Modules.All(x => x.Type != PluginModuleType.Image))
                {
                    _logger.LogWarning("Plugin {id} of type {type} has no image module and will be deleted.", plugin.Id, plugin.TypeName);
                    // Skipping here means setup.Nodes.Add is never reached, so neither the node
                    // nor its modules are exported. Plugins with MaxImageModules of zero are kept
                    // even without image modules.
                    continue;
                }
                
                setup.Nodes.Add(node);
            }
            
            // Order by plugin display name, then by module local id; Otherwise, order is GUID-dependent
            var orderedPluginList = setup.Nodes.OrderBy(p => p.DisplayName).ToList();
            // Each channel is sorted by the position of its owning plugin in the name-ordered
            // list, plus a fraction taken from its module's LocalId. OrderBy is stable, so
            // channels with equal keys keep repository order.
            foreach (var mediaChannel in _dataService.MediaChannelRepository.All().OrderBy(mc =>
                     {
                         var plugin = setup.Nodes.FirstOrDefault(p => p.Modules.Any(m => m.ModuleId == mc.ModuleId));
                         var module = plugin?.Modules.FirstOrDefault(m => m.ModuleId == mc.ModuleId);
                         if (plugin == null || module == null)
                         {
                             // Channels whose module is on no exported node, including skipped
                             // plugins, get -1 and sort before all attached channels.
                             return -1;
                         }

                         // For example, a channel on module LocalId 3 of the second plugin by
                         // display name gets 1 + 0.003 = 1.003.
                         return orderedPluginList.IndexOf(plugin) + 0.001 * module.LocalId;
                     }))
            {
                // Channels not created in SelroLix and not tied to any module are left out of the
                // export.
                if (!mediaChannel.CreatedInSelroLix && (mediaChannel.ModuleId ?? Guid.Empty) == Guid.Empty)
                {
                    continue;
                }
                
                setup.MediaChannels.Add(new MediaChannel
                {
                    LocalId = (uint)mediaChannel.LocalId,
                    ChannelId = mediaChannel.Id,
                    DisplayName = mediaChannel.DisplayName ?? $"Media Channel {mediaChannel.LocalId:D3}",
                    Description = mediaChannel.Description ?? string.Empty,
                    Active = mediaChannel.Active,
                    ModuleId = mediaChannel.ModuleId ?? Guid.Empty,
                    GlobalId = (uint)mediaChannel.GlobalId,
                    Fps = mediaChannel.Fps switch
                    {
                        DbFps._25 => FpsType._25,
                        DbFps._30 => FpsType._30,
                        _ => default(FpsType),
                    }
                });
            }
             
            return (setup, _dataService.GlobalDataRepository.All().Select(e => new KeyValuePair<string, byte[]>(e.Key, e.Data)).ToArray());
        }

        /// <summary>
        /// Clears all stored data before writing anything, so the result reflects only the given
        /// setup and global data, not a merge with what was stored before.
        /// </summary>
        public void ImportFromSelroLixSetup(HardwareSetup setup, KeyValuePair<string, byte[]>[] globalData)
        {
            _dataService.ClearAll();
            foreach (var (key, data) in globalData)
            {
                _dataService.GlobalDataRepository.Create(new DbGlobalData
                {
                    Key = key,
                    Data = data
                });
            }
            
            foreach (var mediaChannel in setup.MediaChannels)
            {
                var mc = new DbMediaChannel
                {
                    Id = mediaChannel.ChannelId,
                    ModuleId = mediaChannel.ModuleId,
                    Active = mediaChannel.Active,
                    Description = mediaChannel.Description,
                    DisplayName = mediaChannel.DisplayName,
                    Fps = mediaChannel.Fps switch
                    {
                        FpsType._25 => DbFps._25,
                        FpsType._30 => DbFps._30,
                        _ => DbFps._Default,
                    },
                    LocalId = (int)mediaChannel.LocalId,
                    GlobalId = (int)mediaChannel.GlobalId,
                    CreatedInSelroLix = true
                };
                _dataService.MediaChannelRepository.Create(mc);
            }
            
            foreach (var node in setup.Nodes)
            {
                var plugin = new DbPlugin
                {
                    DisplayName = node.DisplayName,
                    FactoryName = node.FactoryName,
                    Id = node.Id,
                    LoaderId = node.LoaderId,
                    MaxImageModules = (int)node.MaxImageModules,
                    Serial = node.Serial,
                    TypeName = node.TypeName
                };
                _dataService.PluginsRepository.Create(plugin);

                var settings = new BaseDeviceSettings();
                // A settings record is created only when DeviceSettingsJson parses as a JSON
                // object; otherwise the plugin is stored without one.
                if (JsonUtil.TryParse(node.DeviceSettingsJson, out JsonObject? settingsJson))
                {
                    settings.ReadJsonObject(settingsJson);
                    var dbSettings = settings.ToDbDeviceSettings(node.DisplayName);
                    // The nested individual settings are copied as a BSON document only when they
                    // are a JSON object; otherwise the value produced by ToDbDeviceSettings stays.
                    if (settingsJson["IndividualSettings"] is JsonObject individualJson)
                    {
                        dbSettings.IndividualSettings = individualJson.ToBsonDocument();
                    }
                
                    // PluginId uses the plugin's Id, which is the key export later passes to
                    // SettingsRepository.FindById.
                    var pluginSettings = new DbPluginSettings { PluginId = plugin.Id, DeviceSettings = dbSettings };
                
                    _dataService.SettingsRepository.Create(pluginSettings);
                }
                
                foreach (var module in node.Modules)
                {
                    var dbModule = new DbModule
                    {
                        DisplayName = module.DisplayName,
                        Id = module.ModuleId,
                        LocalId = module.LocalId,
                        PluginId = module.PluginId,
                        Type = module.Type.ToDbModuleType(),
                        UsePTZ = module.UsePtz,
                        SendMetaData = module.SendMetadata
                    };
                    _dataService.ModulesRepository.Create(dbModule);

                    if (JsonUtil.TryParse(module.ChannelSettingsJson, out JsonObject? moduleJson))
                    {
                        var moduleSettings = new BaseChannelSettings();
                        moduleSettings.ReadJsonObject(moduleJson);

                        // This overrides any ImageModuleId present in the JSON, matching export's
                        // removal of that key.
                        moduleSettings.ImageModuleId = module.ModuleId;

                        var dbModuleSettings = moduleSettings.ToDbModuleSettings(plugin.Id);
                        // As with device settings, individual settings are kept only when the
                        // nested value is a JSON object.
                        if (moduleJson["IndividualSettings"] is JsonObject individualJson)
                        {
                            dbModuleSettings.IndividualSettings = individualJson.ToBsonDocument();
                        }

                        _dataService.PluginModuleSettingsRepository.Create(dbModuleSettings);
                    }
                }
            }

            // Subscribers are notified only after all global data, channels, plugins, settings and
            // modules have been created.
            SetupImported?.Invoke();
        }
    }
}
