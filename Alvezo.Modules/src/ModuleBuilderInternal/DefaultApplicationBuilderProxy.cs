/*
 * Adapts code written against IApplicationBuilder to the ordered request pipeline. Services,
 * server features and properties pass through to the wrapped builder. Each Use call is queued at
 * First priority instead of being added directly. Build is refused, and New returns this same
 * proxy, so branch builders also feed the ordered pipeline.
 */
namespace Alvezo.Modules.ModuleBuilderInternal;

using System;
using System.Collections.Generic;
using Alvezo.Shared.Modules.Enumerations;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

internal class DefaultApplicationBuilderProxy : IApplicationBuilder {
    private readonly IApplicationBuilder _target;
    private readonly IRequestPipelineBuilder _orderedApplicationBuilder;

    public IServiceProvider ApplicationServices { get => _target.ApplicationServices; set { throw new NotSupportedException(); } }

    public IFeatureCollection ServerFeatures => _target.ServerFeatures;

    public IDictionary<string, object> Properties => _target.Properties;

    public DefaultApplicationBuilderProxy(IApplicationBuilder target, IRequestPipelineBuilder orderedApplicationBuilder) {
        _target = target;
        _orderedApplicationBuilder = orderedApplicationBuilder;
    }

    public RequestDelegate Build() {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Returns itself rather than a fresh builder, so middleware added to a "new" builder still
    /// lands in the ordered pipeline.
    /// </summary>
    public IApplicationBuilder New() {
        return this;
    }

    public IApplicationBuilder Use(Func<RequestDelegate, RequestDelegate> middleware) {
        // The delegate only runs when the ordered pipeline is built. All calls share one priority,
        // so their relative order depends on how Insert orders equal priorities.
        _orderedApplicationBuilder.Insert(PipelinePriority.First, app => app.Use(middleware));

        return this;
    }
}
