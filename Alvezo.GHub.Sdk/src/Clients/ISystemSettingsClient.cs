using System.Threading;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;

namespace Alvezo.GHub.Sdk.Clients
{
    /// <summary>
    /// Contract for fetching a single system setting; a null result means the setting could not be
    /// obtained.
    /// </summary>
    public interface ISystemSettingsClient
    {
        /// <summary>
        /// Gets a system setting by its ID.
        /// </summary>
        Task<SystemSettingDto?> GetSystemSettingAsync(string id, CancellationToken cancellationToken = default);
    }
}
