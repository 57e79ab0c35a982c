/*
 * The builder each module sees for the request pipeline. It turns PipelinePriority into an int and
 * forwards to the shared InternalRequestPipelineBuilder with this module's info, so queued
 * delegates and their errors belong to that module. PipelineData lives per instance, and each
 * MapArea call creates a fresh builder for the area, so the outer and area builders do not share
 * it.
 */
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Alvezo.Modules.ModuleBuilderInternal;

internal class RequestPipelineBuilder : IRequestPipelineBuilder
{
    public IDictionary<object, object> PipelineData { get; } = new Dictionary<object, object>();

    readonly InternalRequestPipelineBuilder _builder;
    readonly InternalModuleInfo _moduleInfo;
    
    public RequestPipelineBuilder(InternalRequestPipelineBuilder builder, InternalModuleInfo moduleInfo)
    {
        _builder = builder;
        _moduleInfo = moduleInfo;
    }
    
    public IRequestPipelineBuilder Insert(PipelinePriority priority, Action<IApplicationBuilder> build)
    {
        _builder.Insert(new ModuleOwnedDelegate<IApplicationBuilder>(_moduleInfo, build, (int)priority));
        return this;
    }
    
    public IRequestPipelineBuilder MapArea(PipelinePriority priority, PathString path, Action<IRequestPipelineBuilder> buildArea)
    {
        _builder.MapArea(_moduleInfo, path, buildArea, (int)priority);
        return this;
    }
}
