using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;

namespace Alvezo.Shared.Modules.Interfaces
{
    /// <summary>
    /// Internal use for this library
    /// </summary>
    public interface IHostConfiguration
    {
        /// <summary>
        /// Internal use for this library
        /// </summary>
        IApplicationRunner Runner { get; }

        /// <summary>
        /// Internal use for this library
        /// </summary>
        IHostBuilder HostBuilder { get; }

        /// <summary>
        /// Internal use for this library
        /// </summary>
        IWebHostBuilder WebHostBuilder { get; }
    }
}
