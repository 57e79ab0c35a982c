/*
 * Resolves the application environment name from configuration and environment variables, in a
 * fixed order of precedence. The local iterator yields candidates lazily, so later sources are
 * only read when every earlier one is null or whitespace. The name is wrapped in a private
 * read-only IApplicationEnvironment implementation.
 */
namespace Alvezo.Modules.ModuleBuilderInternal;

using System;
using System.Collections.Generic;
using Alvezo.Shared.Modules.Interfaces;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

internal static class ApplicationEnvironmentHelper {
    public const string ForceEnvironmentNameKey = "ForceEnvironment";
    public const string AlvezoEnvironmentEnvKey = "ALVEZO_ENVIRONMENT";
    public const string AspNetCoreEnvironmentEnvKey = "ASPNETCORE_ENVIRONMENT";

    public static IApplicationEnvironment GetEnvironment(IConfiguration configuration, string fallbackEnvironmentName = null) {
        // The first value that is not null or whitespace wins: ForceEnvironment from
        // configuration, then ALVEZO_ENVIRONMENT, then ASPNETCORE_ENVIRONMENT.
        foreach (string name in GetEnvironmentNames())
            if (!String.IsNullOrWhiteSpace(name)) {
                return new ApplicationEnvironment(name);
            }

        // Reached only when all three sources are blank; a null fallback means the standard
        // Production name.
        return new ApplicationEnvironment(fallbackEnvironmentName ?? Environments.Production);

        // Because this is an iterator, the environment variables are not read at all once the
        // configuration key gives a name.
        IEnumerable<string> GetEnvironmentNames() {
            yield return configuration.GetValue<string>(ForceEnvironmentNameKey); 
            yield return Environment.GetEnvironmentVariable(AlvezoEnvironmentEnvKey);
            yield return Environment.GetEnvironmentVariable(AspNetCoreEnvironmentEnvKey);
        }
    }
    
    /// <summary>
    /// Immutable holder: the name is fixed at construction.
    /// </summary>
    private class ApplicationEnvironment : IApplicationEnvironment {
        public string EnvironmentName { get; }

        public ApplicationEnvironment(string environmentName) {
            EnvironmentName = environmentName;
        }
    }
    
}
