/*
 * Fetches one system setting from the hub by id through the shared HubHttpClient and turns every
 * failure into a logged null result. The id is escaped into the path so that it stays a single
 * path segment.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Http;
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Clients
{
    internal class SystemSettingsClient : ISystemSettingsClient
    {
        #region Fields

        private readonly HubHttpClient _httpClient;
        private readonly ILogger<SystemSettingsClient> _logger;
        #endregion

        #region Constructor

        public SystemSettingsClient(HubHttpClient httpClient,
            ILogger<SystemSettingsClient> logger)
        {
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        #endregion

        #region Public Member Methods

        public async Task<SystemSettingDto?> GetSystemSettingAsync(string id, CancellationToken cancellationToken = default)
        {
            try
            {
                // For example, the id "a/b" becomes a%2Fb, so a slash cannot point the request at
                // another route.
                return await _httpClient.GetAsync<SystemSettingDto>(
                    "api/v1/SystemSettings/" + Uri.EscapeDataString(id),
                    cancellationToken);
            }
            catch (Exception ex)
            {
                // Errors are logged together with the id and yield null, so callers must check for
                // null rather than catch exceptions.
                _logger.LogError(ex, "Failed to get system setting {Id}", id);
                return null;
            }
        }
        #endregion
    }
}
