using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;


namespace Alvezo.Shared.Modules.Interfaces;

/// <summary>
/// Interface for configuration helper methods in Alvezo.Shared.Modules.
/// </summary>
public interface IModulesConfigurationHelper
{
    /// <summary>
    /// Configures typed options of type <typeparamref name="TConfig"/> from the section at <paramref name="settingsRootKey"/>
    /// and registers a singleton instance of the strongly-typed configuration class T in the service collection.
    /// </summary>
    /// <typeparam name="TConfig">The configuration class to bind and register.</typeparam>
    /// <param name="settingsRootKey">The configuration section key (e.g. "CloudService:Service").</param>
    void Configure<TConfig>(string settingsRootKey) where TConfig : class;
}
