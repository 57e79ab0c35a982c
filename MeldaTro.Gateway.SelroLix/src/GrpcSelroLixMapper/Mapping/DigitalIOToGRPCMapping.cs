/*
 * Builds an IO-module command that sets one digital output, addressed to the remote plugin through
 * GenericToGrpcMapping.
 */
using GrpcSelroLixMapper.Helper;
using PluginLoader;
using PluginLoader.Modules;
using System;

namespace GrpcSelroLixMapper.Mapping
{
    static class DigitalIOToGRPCMapping
    {
        /// <summary>
        /// In the default unchecked context the id is cast to uint, so -1 becomes 4294967295. The
        /// state is cast straight to DigitalOutputState with no check that it names a defined
        /// member.
        /// </summary>
        internal static PluginCommandWrapper MapSetDigitalContactAction(PluginMapperSettings pluginSettings, Guid moduleId, int id, int state)
        => 
            GenericToGrpcMapping.CreateAndPublishIOModuleCommand(new IOModuleCommandParam
            {
                OnSetDigitalOutputParams = new OnSetDigitalOutputParams
                {
                    OutputId = (uint)id,
                    OutputState = (PluginLoader.Enums.DigitalOutputState)state
                }
            }, pluginSettings.RemotePluginId, moduleId);
    }

}
