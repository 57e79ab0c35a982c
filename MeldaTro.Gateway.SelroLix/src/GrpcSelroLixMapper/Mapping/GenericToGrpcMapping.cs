/*
 * Wraps module-level command parameters into a PluginCommandWrapper addressed to a remote plugin
 * instance. The PTZ and IO helpers each put the module id and their own parameter block into a new
 * ModuleCommandParams. They pass it to CreateGenericCommand, which sets the wrapper's Instance to
 * the remote plugin id. Nothing is sent here; the wrapper is only returned.
 */
using PluginLoader;
using System;

namespace GrpcSelroLixMapper.Mapping
{
    static class GenericToGrpcMapping
    {

        public static PluginCommandWrapper CreateGenericCommand(ModuleCommandParams parameters, Guid pluginInstance) => new()
        {
            Instance = pluginInstance,
            ModuleCommandParams = parameters
        };

        public static PluginCommandWrapper CreateAndPublishPTZModuleCommand(
            PluginLoader.Modules.PTZModuleCommandParam ptzModuleParams,
            Guid remotePluginId,
            Guid moduleId)
        => CreateGenericCommand(
            new ModuleCommandParams
            {
                ModuleId = moduleId,
                PtzModuleCommandParam = ptzModuleParams
            }, remotePluginId);

        public static PluginCommandWrapper CreateAndPublishIOModuleCommand(
            PluginLoader.Modules.IOModuleCommandParam ioModuleParams,
            Guid remotePluginId, Guid moduleId)
        => CreateGenericCommand(
            new ModuleCommandParams
            {
                ModuleId = moduleId,
                IoModuleCommandParam = ioModuleParams
            }, remotePluginId);
    }
}
