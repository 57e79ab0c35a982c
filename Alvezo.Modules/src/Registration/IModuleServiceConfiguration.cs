/*
 * Lets an implementer configure services through the IServiceConfiguration passed to it.
 */
using Alvezo.Shared.Modules.Interfaces;

namespace Alvezo.Modules.Registration;

public interface IModuleServiceConfiguration
{
    void ConfigureServices(IServiceConfiguration serviceConfiguration);
}
