/*
 * Context given to validation callbacks: it exposes service descriptors, the host and
 * configuration, and collects validation messages through AddMessage.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Shared.Modules.Interfaces
{
    public interface IValidateApplicationContext
    {
        IEnumerable<ServiceDescriptor> Services { get; }
        IHost Host { get; }
        IConfiguration Configuration { get; }

        void AddMessage(IValidationMessage message);
    }
}
