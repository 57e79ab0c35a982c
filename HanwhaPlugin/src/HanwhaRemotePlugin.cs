using MeldaTro.Api.Interfaces;
using MeldaTro.Lib.Onvif;
using MeldaTro.Sdk;
using Microsoft.Extensions.Logging.Abstractions;

namespace HanwhaPlugin;

/// <summary>
/// A Hanwha camera: ONVIF image, IO and metadata modules and the Hanwha PTZ module, sharing one
/// <see cref="OnvifRuntimeData"/> made from the connection settings. The camera's inputs and relays get one IO module,
/// made with the first settings (nothing else creates it).
/// </summary>
public class HanwhaRemotePlugin : PluginBase
{
    private OnvifRuntimeData _runtimeData;
    private readonly Dictionary<Guid, List<Guid>> _createdSubModules = new();

    public HanwhaRemotePlugin()
    {
        _runtimeData = CreateRuntimeData();
        AddOnvifModule<IImageModule, OnvifRtspModule<HanwhaPluginIndividualSettings>>(WithSubModules);
        AddOnvifModule<IPTZModule, HanwhaPtzModule>();
        AddOnvifModule<IIOModule, OnvifIoModule>();
        AddOnvifModule<IMetadataModule, OnvifMetadataModule>();
    }

    private OnvifRuntimeData CreateRuntimeData() =>
        new(new OnvifHelper(PluginSettings!.DeviceSettings.ConnectionSettings, Logger ?? NullLogger.Instance));

    private void AddOnvifModule<TInterface, TImpl>(Func<ModuleCreateContext, IEnumerable<Guid>>? subModules = null)
        where TImpl : PluginModuleBase, IOnvifModule =>
        AddModuleCapability<TInterface>(context =>
        {
            var module = CreateModuleInstance<TImpl>(context.ModuleId, subModules?.Invoke(context) ?? context.SubModules.Select(m => m.ModuleId));
            Start(module);
            return module;
        });

    /// <summary>
    /// The image module streams only with a metadata submodule and steers PTZ through its PTZ submodule; image modules
    /// made from the channel settings get none, so each missing one is created for it here (and removed with it).
    /// </summary>
    private IEnumerable<Guid> WithSubModules(ModuleCreateContext context)
    {
        var subModules = context.SubModules.ToList();
        var created = _createdSubModules[context.ModuleId] = [];
        if (!subModules.OfType<IPTZModule>().Any())
            subModules.Add(CreateModule<IPTZModule>(created));
        if (!subModules.OfType<IMetadataModule>().Any())
            subModules.Add(CreateModule<IMetadataModule>(created));
        return subModules.Select(m => m.ModuleId);
    }

    private IBaseModule CreateModule<TInterface>(List<Guid>? created = null)
    {
        var id = Guid.NewGuid();
        created?.Add(id);
        return GetModuleCapabilities().Single(c => c.ModuleInterface == typeof(TInterface)).CreateInstance(id, []);
    }

    /// <summary>
    /// PTZ and metadata modules are started by the image module that holds them once it has their profiles.
    /// </summary>
    private void Start(IOnvifModule module)
    {
        module.RuntimeData = _runtimeData;
        module.OnAfterSettingsChanged();
        if (module is not OnvifPtzModule<HanwhaPluginIndividualSettings> and not OnvifMetadataModule)
            module.OnRuntimeDataReady();
    }

    protected override void OnSettingsChanged()
    {
        _runtimeData.Dispose();
        _runtimeData = CreateRuntimeData();
    }

    protected override void OnSettingsUpdatedInModules()
    {
        foreach (var (imageId, subModules) in _createdSubModules.Where(e => GetModule(e.Key) is null).ToList())
        {
            subModules.ForEach(id => RemovePluginModule(new PluginLoader.RemoveModuleParams { ModuleId = id }));
            _createdSubModules.Remove(imageId);
        }
        if (!GetModulesOfType<IIOModule>().Any())
            CreateModule<IIOModule>();
        foreach (var module in GetModulesOfType<IOnvifModule>())
            Start(module);
    }

    protected override void OnDispose() => _runtimeData.Dispose();
}
