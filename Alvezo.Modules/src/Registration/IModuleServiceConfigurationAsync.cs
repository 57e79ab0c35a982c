/*
 * Obsolete contract whose ConfigureServices returns void, the same signature as
 * IModuleServiceConfiguration's.
 */
using Alvezo.Shared.Modules.Interfaces;

namespace Alvezo.Modules.Registration;

[Obsolete("Use IModuleServiceConfiguration instead")]
public interface IModuleServiceConfigurationAsync
{
    void ConfigureServices(IServiceConfiguration serviceConfiguration);
}
