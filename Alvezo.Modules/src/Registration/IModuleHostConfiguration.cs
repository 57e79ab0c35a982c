/*
 * Lets an implementer adjust host settings through the IHostConfiguration it receives.
 */
using Alvezo.Shared.Modules.Interfaces;

namespace Alvezo.Modules.Registration;

public interface IModuleHostConfiguration
{
    void ConfigureHost(IHostConfiguration configuration);
}
