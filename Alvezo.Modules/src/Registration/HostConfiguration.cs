/*
 * Carries the generic host builder, the application runner and the web host builder, all given to
 * the constructor, as read-only properties for IHostConfiguration users.
 */
using Alvezo.Shared.Modules.Interfaces;

using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Modules.Registration;

public class HostConfiguration : IHostConfiguration
{
    public HostConfiguration(IHostBuilder hostBuilder, IApplicationRunner runner, IWebHostBuilder webHostBuilder)
    {
        HostBuilder = hostBuilder;
        Runner = runner;
        WebHostBuilder = webHostBuilder;
    }

    public IHostBuilder HostBuilder { get; }
    public IApplicationRunner Runner { get; }
    public IWebHostBuilder WebHostBuilder { get; }
}
