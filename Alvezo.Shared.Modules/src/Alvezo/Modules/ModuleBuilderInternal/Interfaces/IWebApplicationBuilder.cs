/*
 * Abstraction over a web application builder: it exposes the environment, service collection,
 * configuration root and both host builders, and Build returns the host together with an
 * application builder.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Modules.ModuleBuilderInternal.Interfaces;

public interface IWebApplicationBuilder
{

    (IHost Host, IApplicationBuilder App) Build();

    IWebHostEnvironment Environment { get; }
    IServiceCollection Services { get; }
    IConfigurationRoot Configuration { get; }
    IHostBuilder Host { get; }
    IWebHostBuilder WebHost { get; }
}
