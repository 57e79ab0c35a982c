using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;

namespace Alvezo.GHub.Sdk.Interfaces
{
    /// <summary>
    /// Interface for service configurator
    /// </summary>
    public interface IServiceConfigurator
    {
        /// <summary>
        /// Configures the service.
        /// </summary>
        /// <param name="parameters">Parameters for recovering tokens and registering a service.</param>
        Task ConfigureAsync(ServiceConfigParameters parameters);
    }
}
