using Alvezo.Shared.Modules.ValueObjects;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Shared.Modules.Interfaces
{
    /// <summary>
    /// Passed to ConfigureServices, after the service provider has been built.
    /// </summary>
    public interface IServiceConfiguration
    {
        /// <summary>
        /// <b>Obsolete: </b><br/>
        /// Use "RequestPipeline.Insert" instead!<br/><br/>
        /// This application builder will insert all middlewares at the "Default" position in the request pipeline.
        /// Use "ApplicationServices" to access the application services .
        /// </summary>
        [Obsolete("Use \"RequestPipeline.Insert\" instead! This application builder will insert all middlewares at the \"Default\" position in the request pipeline. Use \"ApplicationServices\" to access the application services .", false)]
        IApplicationBuilder AppBuilder { get; }
        /// <summary>
        /// The host environment, such as the environment name, at configuration time.
        /// </summary>
        IHostEnvironment HostEnvironment { get; }
        IServiceProvider ApplicationServices { get; }
        IRequestPipelineBuilder RequestPipeline { get; }
    }

    public interface IServiceRegistration
    {
        /// <summary>
        /// The service collection being assembled; it is not yet built into a provider.
        /// </summary>
        Microsoft.Extensions.DependencyInjection.IServiceCollection Services { get; }
        IConfigurationRoot Configuration { get; }

        /// <summary>
        /// Marked as an error, so any use fails to compile; the host is reached through
        /// ConfigureHost.
        /// </summary>
        [Obsolete("HostBuilder can only be configured through ConfigureHost", true)]
        IHostBuilder HostBuilder { get; }

        [Obsolete("WebHostBuilder can only be configured through ConfigureHost", true)]
        IWebHostBuilder WebHostBuilder { get; }

        /// <summary>
        /// Returns an instance of this helper.
        /// </summary>
        IModulesConfigurationHelper ConfigurationHelper { get; }

        /// <summary>
        /// The overloads choose the assembly whose controllers are added: an implicit one, the one
        /// holding T, or the one given.
        /// </summary>
        void AddLocalWebApiControllers();
        void AddLocalWebApiControllers<T>();
        void AddLocalWebApiControllers(System.Reflection.Assembly assembly);

        VersionInfo CurrentVersion { get; }

        IApplicationEnvironment Environment { get; }
    }
}
