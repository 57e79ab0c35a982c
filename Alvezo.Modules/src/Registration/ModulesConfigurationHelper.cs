using System.Diagnostics.CodeAnalysis;

using Alvezo.Shared.Modules.Interfaces;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Modules.Registration;

public class ModulesConfigurationHelper : IModulesConfigurationHelper
{
    private readonly IConfiguration _config;
    private readonly IServiceCollection _services;

    public ModulesConfigurationHelper(IConfiguration config, IServiceCollection services)
    {
        _config = config;
        _services = services;
    }

    /// <summary>
    ///     Convenient method for configuration
    /// </summary>
    /// <param name="settingsRootKey"></param>
    /// <typeparam name="TConfig"></typeparam>
    /// <example>
    /// <![CDATA[
    /// appSettings.json
    /// {
    ///     "moduleConfigKey" : {...params...}
    /// }]]>
    /// settingsRootKey: "moduleConfigKey" or "moduleConfigKey:subKey"
    /// </example>
    public void Configure<
#if NET5_0_OR_GREATER
        [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties)]
#endif
        TConfig>(string settingsRootKey) where TConfig : class
    {
        var settingsSection = _config.GetSection(settingsRootKey);
        _services.Configure<TConfig>(settingsSection);
    }
}
