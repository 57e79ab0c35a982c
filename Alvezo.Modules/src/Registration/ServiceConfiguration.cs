/*
 * Exposes the application builder, web host environment and request pipeline builder given at
 * construction through IServiceConfiguration. Env and HostEnvironment both return the same stored
 * environment and throw InvalidOperationException when it was passed as null. ApplicationServices
 * reads the service provider from the application builder on each access.
 */
using Alvezo.Shared.Modules.Interfaces;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Modules.Registration;

public class ServiceConfiguration : IServiceConfiguration
{
    private readonly IApplicationBuilder _appBuilder;
    private readonly IWebHostEnvironment _env;
    private readonly IRequestPipelineBuilder _orderedApp;

    public ServiceConfiguration(IApplicationBuilder app, IWebHostEnvironment env,
        IRequestPipelineBuilder orderedApp)
    {
        _appBuilder = app;

        _env = env;
        _orderedApp = orderedApp;
    }

    public IApplicationBuilder AppBuilder => _appBuilder;

    public IWebHostEnvironment Env => _env ?? throw new InvalidOperationException("Host environment (Env) not available");

    public IHostEnvironment HostEnvironment => _env ?? throw new InvalidOperationException("Host environment (HostEnvironment) not available");
    
    public IRequestPipelineBuilder RequestPipeline => _orderedApp;
    
    public IServiceProvider ApplicationServices => _appBuilder.ApplicationServices;
}
