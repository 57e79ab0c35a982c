using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;
using PluginLoader;
using PluginLoader.Modules;
using Models;
using MeldaTro.Api.Structures;
using MeldaTro.Sdk.Utils;
using MeldaTro.Sdk;

namespace MeldaTro.Sdk;

/// <summary>
/// Base implementation for plugin modules.
/// Plugins can either inherit from this class or implement IBaseModule directly.
/// </summary>
public abstract class PluginModuleBase : IBaseModule, IBaseModulePreInit
{
    private bool _disposed;

    /// <summary>
    /// Gets the list of submodules registered by this module.
    /// </summary>
    public IList<IBaseModule> SubModules { get; private set; } = new List<IBaseModule>();

    /// <summary>
    /// Gets the interface type this module implements.
    /// </summary>
    /// <returns>The module interface type (e.g., typeof(IIOModule))</returns>
    public abstract Type GetModuleInterfaceType();

    /// <summary>
    /// Gets the injected logger of this module.
    /// </summary>
    // The pre-init members carry no initializers: the loader sets them before the constructor runs.
    ILogger IBaseModulePreInit.Logger { get; set; }

    /// <summary>
    /// Gets the module's GUID.
    /// <para>
    /// This is assigned by the owner plugin when the module is registered.
    /// </para>
    /// </summary>
    Guid IBaseModulePreInit.ModuleId { get; set; }

    /// <summary>
    /// The <see cref="SendCommandDelegate"/> to send commands to the Plugin Loader.
    /// </summary>
    SendCommandDelegate IBaseModulePreInit.SendCommandHandler { get; set; }

    /// <summary>
    /// The <see cref="PushCommandDelegate"/> to push commands to the Plugin Loader.
    /// </summary>
    PushCommandDelegate IBaseModulePreInit.PushCommandHandler { get; set; }

    /// <summary>
    /// The plugin instance that owns this module.
    /// </summary>
    IRemotePlugin IBaseModulePreInit.Owner { get; set; }

    /// <summary>
    /// Gets a value indicating whether the module has been disposed.
    /// </summary>
    protected bool IsDisposed => _disposed;

    /// <summary>
    /// Gets the plugin instance that owns this module.
    /// </summary>
    public IRemotePlugin Owner => ((IBaseModulePreInit)this).Owner;

    /// <summary>
    /// Gets the module's GUID.<para/>
    /// This is assigned by the owner plugin when the module is registered.<para/>
    /// Only valid after registration.
    /// </summary>
    public Guid ModuleId => ((IBaseModulePreInit)this).ModuleId;

    /// <summary>
    /// Returns the plugin-level settings.
    /// </summary>
    public PluginSettings PluginSettings => Owner.Settings as PluginSettings ?? PluginSettings.Create(0);

    /// <summary>
    /// The <see cref="ILogger"/>.
    /// </summary>
    protected ILogger Logger => ((IBaseModulePreInit)this).Logger;

    /// <summary>
    /// Handles settings updates coming from the PluginLoader.<para/>
    /// This method is called when the plugin loader sends a command with new plugin settings.
    /// </summary>
    /// <param name="settings">The new settings for the plugin</param>
    public virtual void SetPluginSettings(IBasePluginSettings settings)
    {
        // The incoming settings argument is not stored here; the module reads its settings through
        // the owner, so only the notification runs.
        NotifySettingsChanged();
    }

    /// <summary>
    /// Called when the plugin settings change. Calls <see cref="OnSettingsChangedBase"/> first, then <see cref="OnSettingsChanged"/>.
    /// </summary>
    private void NotifySettingsChanged()
    {
        // default implementation to ensure the plugin settings are updated before the other settings method are called.
        OnSettingsChangedBase();
        // The base hook runs before the derived hook so that intermediate layers can refresh
        // shared state before a concrete module reacts.
        OnSettingsChanged();
    }

    /// <summary>
    /// A dummy method to ensure the <see cref="OnSettingsChanged"/> method still works when no other settings handler is implemented.
    /// </summary>
    protected virtual void OnSettingsChangedBase()
    {
        // Default implementation - this method should be overridden by derived classes to handle settings changes.
    }

    /// <summary>
    /// Called when the plugin settings change.
    /// Derived classes can override this method to handle settings changes specific to their module type.
    /// </summary>
    protected virtual void OnSettingsChanged()
    {
        // Default implementation - this method should be overridden by derived classes to handle settings changes.
    }

    /// <summary>
    /// Link submodules.
    /// </summary>
    public void LinkSubModules(IList<IBaseModule> modules)
    {
        // The list is kept by reference, so later changes the caller makes to it also show up in
        // SubModules.
        SubModules = modules;

        // Runs after SubModules is assigned, so overrides can already read the new list.
        RegisterSubModules(modules);
    }

    protected virtual void RegisterSubModules(IList<IBaseModule> modules)
    {
    }

    /// <summary>
    /// lists submodules registered by this module.
    /// </summary>
    public PluginCommandReturnValue ListSubModules(ListSubmodulesParams listSubmodulesParams)
    {
        // An empty or null type filter returns every submodule with its runtime type; otherwise
        // only the ids of matching submodules are returned.
        if (string.IsNullOrEmpty(listSubmodulesParams.SubmoduleType))
        {
            // ToDictionary throws on a duplicate ModuleId, so submodules must have distinct ids.
            var subModulesDict = SubModules.ToDictionary(x => x.ModuleId, x => x.GetType());

            var returnVal = new PluginCommandReturnValue
            {
                ReturnValueDictGuidType = subModulesDict.Wrap()
            };

            return returnVal;
        }
        else
        {
            // The type is built from the full name alone, and matching uses IsAssignableTo against
            // the runtime type of each submodule.
            Type? moduleType = new NetType { FullName = listSubmodulesParams.SubmoduleType };

            var subModules = SubModules
                .Where(x => x.GetType().IsAssignableTo(moduleType))
                .Select(x => x.ModuleId).ToList();

            var returnVal = new PluginCommandReturnValue
            {
                ReturnValueListGuid = subModules.Wrap()
            };

            return returnVal;
        }
    }

    /// <summary>
    /// Creates and send a command.
    /// </summary>
    /// <param name="moduleParams"></param>
    /// <returns></returns>
    protected Task<PluginCommandReturnValue> CreateAndSendCommandAsync(ModuleCommandParams moduleParams)
    {
        // Commands are stamped with the owner's instance id, so Owner must be assigned before this
        // is called.
        var command = PluginCommandHelper.CreateGenericCommand(moduleParams, Owner.InstanceId);
        return ((IBaseModulePreInit) this).SendCommandHandler(command);
    }

    /// <summary>
    /// Creates and push a command.
    /// </summary>
    /// <param name="moduleParams"></param>
    /// <returns></returns>
    protected Task CreateAndPushCommandAsync(ModuleCommandParams moduleParams)
    {
        var command = PluginCommandHelper.CreateGenericCommand(moduleParams, Owner.InstanceId);
        return ((IBaseModulePreInit)this).PushCommandHandler(command);
    }

    /// <summary>
    /// Releases resources used by the module.
    /// </summary>
    /// <param name="disposing">True if called from Dispose, false if called from destructor</param>
    private void Dispose(bool disposing)
    {
        // Guards against running OnDispose twice when Dispose is called more than once.
        if (!_disposed)
        {
            // No finalizer calls this with false, so OnDispose only runs from an explicit Dispose.
            if (disposing)
            {
                // Release managed resources
                OnDispose();
            }

            // Set even when disposing is false, so a later call never cleans up.
            _disposed = true;
        }
    }

    /// <summary>
    /// Disposes the module and releases all resources.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        // Tells the runtime no finalizer needs to run for a module that is already disposed.
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Called when the module is being disposed. Implement custom cleanup logic here.
    /// </summary>
    protected abstract void OnDispose();

    /// <summary>
    /// Builds the descriptor that reports this module and its submodules by interface name rather
    /// than concrete type.
    /// </summary>
    public PluginLoader.Plugins.ModuleDescriptor GetModuleDescriptor()
    {
        PluginLoader.Plugins.ModuleDescriptor moduleDescriptor = new()
        {
            ModuleType = GetModuleInterfaceType().Name,
            Submodules = SubModules.ToDictionary(k => k.ModuleId, v => v.GetModuleInterfaceType().Name).Wrap(),
            ModuleId = ModuleId
        };

        return moduleDescriptor;
    }
}
