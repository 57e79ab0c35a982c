using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Google.Protobuf;
using LiteDB;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Models;
using MeldaTro.Api.Interfaces;
using MeldaTro.Api.Structures;
using MeldaTro.Sdk.Utils;
using PluginLoader;
using PluginCommandReturnValue = PluginLoader.PluginCommandReturnValue;
using PluginCommandWrapper = PluginLoader.PluginCommandWrapper;

namespace MeldaTro.Sdk;

/// <summary>
/// Base class for your Plugin.
/// </summary>
public abstract partial class PluginBase : IRemotePlugin, IRemotePluginPreInit, IDisposable
{
    /// <summary>
    /// Dictionary containing all available module to instance capabilities of this plugin.
    /// </summary>
    private readonly Dictionary<Type, IModuleCapability> _moduleCapabilities = new();

    /// <summary>
    /// Keyed by module instance id. Every create, remove, settings and notify path goes through
    /// this map, so an id maps to at most one live module.
    /// </summary>
    private readonly IDictionary<Guid, IBaseModule> _pluginModuleList = new Dictionary<Guid, IBaseModule>();

    /// <summary>
    /// Lets only one settings update run at a time. Each update reads the settings, pushes them to
    /// the modules and reconciles the image modules as one sequence.
    /// </summary>
    private readonly SemaphoreSlim _settingsChangedLock = new(1, 1);
    private PluginSettings? _settings;
    private bool _disposed;

    public PluginBase()
    {
    }

    /// <summary>
    /// Gets the services of the <see cref="PluginBase"/>.
    /// </summary>
    public IServiceProvider? Services => ((IRemotePluginPreInit)this).Services;

    /// <summary>
    /// Gets the logger of this <see cref="PluginBase"/>.
    /// </summary>
    protected ILogger? Logger => ((IRemotePluginPreInit)this).Logger;

    /// <summary>
    /// Gets the instance ID of this <see cref="PluginBase"/>.
    /// </summary>
    public Guid InstanceId => ((IRemotePluginPreInit)this).InstanceId;

    /// <summary>
    /// Gets the metadata of this <see cref="PluginBase"/>.
    /// </summary>
    public Models.PluginLoader.RemotePluginInfo? PluginInfo => ((IRemotePluginPreInit)this).PluginInfo;

    IServiceProvider? IRemotePluginPreInit.Services { get; set; }
    ILogger? IRemotePluginPreInit.Logger { get; set; }
    Guid IRemotePluginPreInit.InstanceId { get; set; }
    Models.PluginLoader.RemotePluginInfo? IRemotePluginPreInit.PluginInfo { get; set; }

    SendCommandDelegate? IRemotePluginPreInit.SendCommandHandler { get; set; }
    PushCommandDelegate? IRemotePluginPreInit.PushCommandHandler { get; set; }

    IBasePluginSettings IRemotePluginPreInit.PluginSettings
    {
        get => _settings;
        // A null value or one of another settings type is replaced with fresh default settings.
        // After this setter runs, the backing field is never null.
        set => _settings = value as PluginSettings ?? PluginSettings.Create();
    }

    IBasePluginSettings IRemotePlugin.Settings => PluginSettings;


    /// <summary>
    /// Gets the plugin settings.
    /// </summary>
    protected PluginSettings? PluginSettings
    {
        get => _settings;
    }

    protected SendCommandDelegate? SendCommandHandler => ((IRemotePluginPreInit)this).SendCommandHandler;
    protected PushCommandDelegate? PushCommandHandler => ((IRemotePluginPreInit)this).PushCommandHandler;

    /// <summary>
    /// Creates a new plugin module.
    /// </summary>
    /// <param name="createModuleParams">The parameters required to create the module.</param>
    /// <returns>The result of the plugin command execution.</returns>
    public PluginCommandReturnValue CreatePluginModule(PluginLoader.CreateModuleParams createModuleParams)
    {
        var moduleType = (Type)createModuleParams.ModuleType;
        var moduleId = (Guid)createModuleParams.ModuleId;

        // A duplicate id is refused without touching the existing instance, so a repeated create
        // never replaces or leaks a live module.
        if (_pluginModuleList.TryGetValue(moduleId, out _))
        {
            var infoMessage = $"The module {moduleId} already exists.";
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.ResultDataExists,
                InfoMessage = infoMessage
            };
        }

        // There is at most one capability per interface type, because adding a second one throws.
        // The match is on the exact type, not on assignability.
        var cap = GetModuleCapabilities().FirstOrDefault(e => e.ModuleInterface == moduleType);
        if (cap == null)
        {
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.InternalServerError,
                InfoMessage = "Plugin has no capability for this module type"
            };
        }

        // Submodule references are passed as ids. They resolve only against modules that are
        // already registered, so submodules must be created before the modules that use them.
        var module = cap.CreateInstance(moduleId,
            createModuleParams.SubmoduleReferences.Select(x => x.GetValue()));
        if (module == null)
        {
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.InternalServerError,
                InfoMessage = "Could not create instance"
            };
        }

        // The module is registered only after it was built successfully, so a failed create leaves
        // the map unchanged.
        _pluginModuleList[moduleId] = module;
        return new PluginCommandReturnValue
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success
        };
    }

    /// <summary>
    /// Removes a plugin module.
    /// </summary>
    /// <param name="removeModuleParams">The parameters required to remove the module.</param>
    /// <returns>The result of the plugin command execution.</returns>
    public PluginCommandReturnValue RemovePluginModule(PluginLoader.RemoveModuleParams removeModuleParams)
    {
        var moduleId = removeModuleParams.ModuleId.GetValue();

        // The module is removed from the map before it is disposed, so a throwing Dispose still
        // leaves it unregistered.
        if (_pluginModuleList.TryGetValue(moduleId, out var moduleInstance))
        {
            _pluginModuleList.Remove(moduleId);
            moduleInstance.Dispose();
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success
            };
        }

        return new PluginCommandReturnValue
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.ResultDataNotFound
        };
    }

    /// <summary>
    /// Retrieves a list of all plugin modules of a specified type
    /// </summary>
    /// <param name="parameters">The module type filter; all modules when empty.</param>
    /// <returns>The module ids with their types, or the ids of the matching modules.</returns>
    public PluginCommandReturnValue GetPluginModules(PluginLoader.GetPluginModulesParams parameters)
    {
        // An empty filter returns every id with its concrete type. A non-empty filter returns only
        // ids, and it also matches modules whose type derives from or implements the named type.
        if (string.IsNullOrEmpty(parameters.ModuleType))
        {
            var result = _pluginModuleList.ToDictionary(x => x.Key, x => x.Value.GetType()); 
            return new PluginCommandReturnValue
            {
                ReturnValueDictGuidType = result.Wrap()
            };
        }
        else
        {
            var type = (Type)new NetType { FullName = parameters.ModuleType };
            var result = _pluginModuleList.Where(x => x.Value.GetType().IsAssignableTo(type)).Select(x => x.Key).ToList();
            return new PluginCommandReturnValue
            {
                ReturnValueListGuid = result.Wrap()
            };
        }
    }

    /// <summary>
    /// Handles generic commands for a specific module ID.
    /// </summary>
    /// <param name="moduleCommandParams">The generic command parameters.</param>
    /// <returns>The result of the plugin command execution.</returns>
    public PluginCommandReturnValue HandleGenericCommand(PluginLoader.ModuleCommandParams moduleCommandParams)
    {
        IBaseModule? module = null;
        // An unknown module id gives ResultDataNotFound before any reflection is attempted.
        if (_pluginModuleList.ContainsKey(moduleCommandParams.ModuleId.GetValue()))
        {
            module = _pluginModuleList[moduleCommandParams.ModuleId.GetValue()];
        }
        
        if (module == null)
        {
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.ResultDataNotFound
            };
        }

        var propInfo = PluginCommandHelper.GetPropertyInfo(typeof(PluginLoader.ModuleCommandParams),
            moduleCommandParams.CommandParamsCase.ToString());
        // The property is found by the name of the active command case. If no case is set, or it
        // has no payload, the result is BadRequest.
        var value = PluginCommandHelper.GetSubParam(propInfo?.GetValue(moduleCommandParams));
        if (value == null)
        {
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.BadRequest
            };
        }

        var methodInfo = PluginCommandHelper.GetMethod(module.GetType(), value.GetType());

        // Blocks on the async handler, so the calling thread is held until the module method
        // finishes.
        return PluginCommandHelper.InvokeGenericMethodAsync(module, methodInfo, value).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Handles a generic command for the plugin.
    /// </summary>
    /// <param name="pluginCommandParams">The parameters of the command.</param>
    /// <returns>The result of the command execution.</returns>
    public PluginCommandReturnValue HandleGenericCommand(PluginLoader.PluginCommandParams pluginCommandParams)
    {
        var propInfo = PluginCommandHelper.GetPropertyInfo(typeof(PluginLoader.PluginCommandParams),
            pluginCommandParams.CommandParamsCase.ToString());
        var propInfoValue = propInfo?.GetValue(pluginCommandParams);
        if (propInfoValue == null)
        {
            return new PluginCommandReturnValue
            {
                Status = PluginCommandReturnValue.Types.PluginCommandStatus.BadRequest
            };
        }

        var value = PluginCommandHelper.GetSubParam(propInfoValue);

        // If the case value has no sub-parameter, the case value itself selects the handler method
        // and becomes its argument.
        var methodInfo = PluginCommandHelper.GetMethod(GetType(), value?.GetType() ?? propInfoValue.GetType());

        return PluginCommandHelper.InvokeGenericMethodAsync(this, methodInfo, value ?? propInfoValue).GetAwaiter()
            .GetResult();
    }

    /// <summary>
    /// Optional hook for the derived class
    /// </summary>
    protected virtual void OnSettingsChanged()
    {
    }

    /// <summary>
    /// Optional hook for the derived class
    /// </summary>
    protected virtual void OnSettingsUpdatedInModules()
    {
    }

    public async Task<PluginCommandReturnValue> UpdatePluginSettings(PluginLoader.UpdatePluginSettingsParams parameters)
    {
        await _settingsChangedLock.WaitAsync();
        try
        {
            // Only a JSON object applies an update. Arrays, primitives and unparsable input fall
            // through to MalformedResponse after the lock is released.
            if (PluginCommandHelper.DeserializeObject<JsonNode>(parameters.UpdatedSettings) is JsonObject json)
            {
                PluginSettings.ReadJsonObject(json);
                OnSettingsChanged();
                // The order matters. The derived hook sees the new settings first, then the
                // existing modules get them, and only after that are image modules added or
                // removed. Modules created during reconciliation therefore never get this
                // SetPluginSettings call.
                _pluginModuleList.Values.ToList().ForEach(module =>
                {
                    module.SetPluginSettings(PluginSettings);
                });
                AddDeleteImageModules();
                OnSettingsUpdatedInModules();
                // Every module, new or old, is notified after the settings were applied.
                NotifyModules();
                return new PluginCommandReturnValue
                {
                    Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success
                };
            }
        }
        finally
        {
            _settingsChangedLock.Release();
        }

        return new PluginCommandReturnValue
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.MalformedResponse
        };
    }

    /// <summary>
    /// Keeps the image modules equal to the set of image module ids named by the channel settings.
    /// Extra ones are disposed and missing ones are created.
    /// </summary>
    private void AddDeleteImageModules()
    {
        if (!HasModuleCapability<IImageModule>())
        {
            return;
        }

        // This is a lazy query over the channel settings, and it is evaluated again by each use
        // below.
        var setupImageModules = PluginSettings.ChannelSettings.Select(x => x.Value.ImageModuleId);
        var additionalImageModules =
            _pluginModuleList.Where(x => x.Value is IImageModule && !setupImageModules.Contains(x.Key))
                .Select(x => x.Key).ToList();

        additionalImageModules.ForEach(moduleId =>
        {
            _pluginModuleList[moduleId].Dispose();
            _pluginModuleList.Remove(moduleId);
        });

        // An empty id marks a channel without an image module, so no module is created for it.
        // Create failures are ignored here.
        setupImageModules.Where(x => x != Guid.Empty && !_pluginModuleList.ContainsKey(x)).ToList().ForEach(moduleId =>
        {
            CreatePluginModule(new PluginLoader.CreateModuleParams
            {
                ModuleId = moduleId,
                ModuleType = typeof(IImageModule)
            });
        });
    }

    /// <summary>
    /// Check if the plugin implements the capability to use a module type.
    /// </summary>
    /// <typeparam name="TInterface">Module type</typeparam>
    /// <returns>True, if module capability is available</returns>
    public bool HasModuleCapability<TInterface>()
    {
        // Compares exact interface types, the same way that CreatePluginModule looks a capability
        // up.
        return GetModuleCapabilities().Any(e => e.ModuleInterface == typeof(TInterface));
    }

    /// <summary>
    /// Gets information about the plugin.
    /// </summary>
    /// <param name="parameters">The parameters used to retrieve the information.</param>
    /// <returns>The result of the plugin command execution.</returns>
    public PluginCommandReturnValue GetInfo(PluginLoader.GetPluginInfoParams parameters)
    {
        return new PluginCommandReturnValue
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.Success,
            ReturnValueRemotePluginInfo = PluginInfo
        };
    }


    private void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // The derived cleanup runs first, while the modules are still alive and
                // registered.
                OnDispose();
                foreach (var module in _pluginModuleList.Values)
                {
                    module.Dispose();
                }

                // The handlers are replaced with throwing delegates, so sends after disposal fail
                // loudly instead of reaching the host.
                _pluginModuleList.Clear();
                ((IRemotePluginPreInit)this).SendCommandHandler =
                    _ => throw new InvalidOperationException("Plugin is disposed");
                ((IRemotePluginPreInit)this).PushCommandHandler =
                    _ => throw new InvalidOperationException("Plugin is disposed");
            }

            _disposed = true;
        }
    }

    /// <summary>
    /// Marshall dispose
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gets the plugin instance descriptor.
    /// </summary>
    /// <returns>The plugin instance descriptor.</returns>
    public PluginLoader.Plugins.PluginInstanceDescriptor GetInstanceDescriptor()
    {
        var info = new PluginLoader.Plugins.PluginInstanceDescriptor
        {
            InstanceId = InstanceId
        };
        info.Modules.Add(_pluginModuleList.Values.Select(module => module.GetModuleDescriptor()));
        return info;
    }

    /// <summary>
    /// Call this method to notify submodules about the start of the main module.
    /// </summary>
    public void NotifyModules()
    {
        _pluginModuleList.Values.ToList().ForEach(module =>
        {
            var descriptor = module.GetModuleDescriptor();
            // Fire-and-forget. Results and exceptions of the send are discarded, and this method
            // returns before any send completes.
            _ = SendCommandAsync(new PluginCommandWrapper
            {
                Instance = InstanceId,
                ModuleCommandParams = new PluginLoader.ModuleCommandParams
                {
                    ModuleId = module.ModuleId,
                    BaseModuleCommandParam = new PluginLoader.Modules.BaseModuleCommandParam
                    {
                        NotifyModuleCreatedParams = new PluginLoader.Modules.NotifyModuleCreatedParams
                        {
                            ModuleType = descriptor.ModuleType,
                            Submodules = descriptor.Submodules
                        }
                    }
                }
            });
        });
    }

    private async Task<PluginCommandReturnValue> SendCommandAsync(PluginCommandWrapper commandWrapper)
    {
        if (SendCommandHandler != null)
        {
            // If the handler is missing, the command is not sent and the caller gets
            // NotImplemented.
            return await SendCommandHandler(commandWrapper);
        }

        return new PluginCommandReturnValue
        {
            Status = PluginCommandReturnValue.Types.PluginCommandStatus.NotImplemented,
            InfoMessage = "No command handler in module registed"
        };
    }

    /// <summary>
    /// Pushes a command to the host, if a push handler is set.
    /// </summary>
    /// <param name="commandWrapper">The command to push.</param>
    protected async Task PushCommandAsync(PluginCommandWrapper commandWrapper)
    {
        if (PushCommandHandler != null)
        {
            // This silently does nothing when the host set no push handler.
            await PushCommandHandler(commandWrapper);
        }
    }

    /// <summary>
    /// Factory method to create a plugin module instance.
    /// </summary>
    /// <typeparam name="T">The module instance type.</typeparam>
    /// <param name="moduleId">The module instance id to use for this module.</param>
    /// <param name="subModules">List of submodules.</param>
    /// <returns>The created module instance.</returns>
    protected T CreateModuleInstance<T>(Guid moduleId, IEnumerable<Guid> subModules) where T : PluginModuleBase
    {
        // This needs Services and a registered IModuleFactory. It throws when the factory is not
        // registered.
        var module = (T)Services.GetRequiredService<IModuleFactory>().CreateModule(typeof(T), moduleId, subModules);
        // The module is registered here, under its id, as soon as it is built. This overwrites any
        // module already stored under the same id.
        _pluginModuleList[moduleId] = module;
        return module;
    }

    /// <summary>
    /// Adds "unsafe" module capability description to the plugin.
    /// This method is does not ensure type safety.
    /// </summary>
    /// <typeparam name="TInterface">The module type.</typeparam>
    /// <typeparam name="TImpl">The module implementation.</typeparam>
    /// <exception cref="InvalidOperationException">Throws an exception if module is already defined for this type.</exception>
    protected IModuleCapability AddModuleCapability<
        TInterface,
        [System.Diagnostics.CodeAnalysis.DynamicallyAccessedMembers(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes
            .PublicConstructors)]
        TImpl>() where TImpl : PluginModuleBase
    {
        // The SubModules are turned back into ids for the module factory, so only submodules that
        // resolved are passed on.
        return AddModuleCapability<TInterface>(
            p => CreateModuleInstance<TImpl>(p.ModuleId, p.SubModules.Select(e => e.ModuleId)));
    }

    /// <summary>
    /// Adds a compatible module class to the plugin.
    /// This method is type safe.
    /// </summary>
    /// <typeparam name="TInterface">The module type</typeparam>
    /// <param name="factory">Factory creating the module instance.</param>
    /// <returns><see cref="IModuleCapability"/> for created module</returns>
    /// <exception cref="InvalidOperationException">Thrown if a capability for this type is already defined.</exception>
    protected IModuleCapability AddModuleCapability<TInterface>(ModuleFactoryDelegate factory)
    {
        var cap = new DelegateModuleCapability(typeof(TInterface), this, factory);
        return AddModuleCapability(cap);
    }

    protected IModuleCapability AddModuleCapability(IModuleCapability cap)
    {
        // One capability per interface type. Adding a second one throws instead of replacing the
        // first.
        if (_moduleCapabilities.ContainsKey(cap.ModuleInterface))
            throw new InvalidOperationException("Capability for interface type " + cap.ModuleInterface.FullName +
                                                " is already defined");
        _moduleCapabilities.Add(cap.ModuleInterface, cap);
        return cap;
    }

    /// <summary>
    /// Sends a metadata frame to the server.
    /// </summary>
    /// <param name="isEvent">Is event</param>
    /// <param name="originModule">Origin module ID</param>
    /// <param name="data">Data to send</param>
    /// <returns>Task completing when the frame was pushed.</returns>
    public Task SendMetadataFrameAsync(bool isEvent, Guid originModule, ReadOnlySpan<byte> data)
    {
        return PushCommandAsync(new PluginCommandWrapper
        {
            PluginMessage = new PluginLoader.PluginMessage
            {
                Data = ByteString.CopyFrom(data),
                OriginModule = originModule,
                OriginPlugin = InstanceId,
                IsEvent = isEvent
            }
        });
    }

    /// <summary>
    /// Gets all available <see cref="IModuleCapability"/> of this plugin
    /// </summary>
    /// <returns>Module capabilities</returns>
    public IEnumerable<IModuleCapability> GetModuleCapabilities()
    {
        return _moduleCapabilities.Values;
    }

    /// <summary>
    /// Gets all <see cref="IBaseModule"/> of this plugin
    /// </summary>
    /// <returns>Modules of this plugin</returns>
    public IEnumerable<IBaseModule> GetModules()
    {
        return _pluginModuleList.Values;
    }

    /// <summary>
    /// Gets the modules of this plugin with the given type
    /// </summary>
    /// <returns>Modules of type <typeparamref name="T"/></returns>
    public IEnumerable<T> GetModulesOfType<T>()
    {
        return _pluginModuleList.Values.OfType<T>();
    }

    /// <summary>
    /// Gets the module for the given <paramref name="moduleId"/>
    /// </summary>
    /// <param name="moduleId">ModuleId</param>
    /// <returns>The module or null if not available</returns>
    public IBaseModule? GetModule(Guid moduleId)
    {
        // Gives null rather than throwing for an unknown id. DelegateModuleCapability relies on
        // this to filter out missing submodules.
        if (!_pluginModuleList.TryGetValue(moduleId, out var module)) return null;
        return module;
    }

    protected abstract void OnDispose();
}
