/*
 * Creates a module instance through DeferredInitializationContext. Modules that implement
 * IBaseModulePreInit get their owner plugin, logger, id and command handlers before their
 * constructor runs, so the constructor can already use them. Constructor arguments are resolved
 * from the owning plugin's Services.
 */
using Microsoft.Extensions.Logging;
using MeldaTro.Api.Interfaces;

namespace MeldaTro.PluginLoader.Util;

internal static class ModuleActivator
{
    public static IBaseModule CreateInstance(Type moduleType, PopulateParams pop)
    {
        if (!moduleType.IsAssignableTo(typeof(IBaseModule)))
        {
            throw new ArgumentException("Type is not assignable to IBaseModule", nameof(moduleType));
        }

        // execute pre-initialization to inject services etc.
        var ctor = new DeferredInitializationContext(pop.plugin.Services, moduleType);
        if (ctor.GetUninitializedObject() is IBaseModulePreInit preInit)
        {
            PopulateModuleInstancePreInit(preInit, pop);
        }

        return ctor.Initialize() as IBaseModule;
    }
    
    
    internal static void PopulateModuleInstancePreInit(IBaseModulePreInit preInit, PopulateParams pop)
    {
        preInit.Owner = pop.plugin;
        preInit.Logger = pop.logger;
        preInit.ModuleId = pop.moduleId;
        preInit.SendCommandHandler = pop.sendDel;
        preInit.PushCommandHandler = pop.pushDel;
    }
    
    /// <summary>
    /// A ref struct, so the bundle lives only on the stack and cannot be captured or stored.
    /// </summary>
    public ref struct PopulateParams
    {
        public IRemotePlugin plugin;
        public Guid moduleId;
        public ILogger logger;
        public SendCommandDelegate sendDel;
        public PushCommandDelegate pushDel;
    }
}
