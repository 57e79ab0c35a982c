/*
 * Exposes an ASP.NET Core WebApplicationBuilder through IWebApplicationBuilder. Every property
 * forwards straight to the wrapped builder, so changes made through it land on the real builder.
 */
using Alvezo.Modules.ModuleBuilderInternal.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Modules.ModuleBuilderInternal.Helper;

internal class WebApplicationBuilderWrapper : IWebApplicationBuilder
{
    readonly WebApplicationBuilder _builder;

    internal WebApplicationBuilderWrapper(WebApplicationBuilder builder)
    {
        _builder = builder;
    }
    
    public IServiceCollection Services => _builder.Services;
    public IConfigurationRoot Configuration => _builder.Configuration;
    public IHostBuilder Host => _builder.Host;
    public IWebHostBuilder WebHost => _builder.WebHost;
    public IWebHostEnvironment Environment => _builder.Environment;

    public (IHost, IApplicationBuilder) Build()
    {
        WebApplication app = _builder.Build();
        // WebApplication is both an IHost and an IApplicationBuilder, so the same instance fills
        // both slots.
        return (app, app);
    }
}
