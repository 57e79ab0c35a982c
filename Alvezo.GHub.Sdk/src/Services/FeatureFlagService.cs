#pragma warning disable CS1591 // Suppress XML documentation warnings for public members (includes properties, constructors, and methods)

using System;
using System.Linq;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Configuration;

namespace Alvezo.GHub.Sdk.Services;

/// <summary>
/// Reads feature flags from configuration.
/// </summary>
internal class FeatureFlagService : IFeatureFlagService
{
    private readonly IConfiguration _configuration;
    private readonly ILogger<FeatureFlagService> _logger;
    /// <summary>
    /// Each flag is read on first use and then cached, so configuration reloads after that point
    /// have no effect.
    /// </summary>
    private readonly Lazy<bool> _isHubConnectionDisabled;
    private readonly Lazy<bool> _isSslValidationEnabled;

    public FeatureFlagService(IConfiguration configuration, ILogger<FeatureFlagService> logger)
    {
        _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _isHubConnectionDisabled = new Lazy<bool>(ReadDisableHubConnectionFlag);
        _isSslValidationEnabled = new Lazy<bool>(ReadUseValidationFlag);
    }

    /// <summary>
    /// Reads the value of the 'DisableHubConnection' feature flag once and caches the result.
    /// </summary>
    /// <returns>True if the feature flag is set to true; otherwise, false.</returns>
    public bool IsHubConnectionDisabled() => _isHubConnectionDisabled.Value;

    /// <summary>
    /// Reads the value of the 'HubSDKConfig:UseValidation' flag once and caches the result.
    /// </summary>
    /// <returns>True if the flag is set to true or missing; otherwise, false.</returns>
    public bool IsSslValidationEnabled() => _isSslValidationEnabled.Value;

    private bool ReadDisableHubConnectionFlag()
    {
        try
        {
            // A FeatureManagement section that is missing, or a value that is missing or can't be
            // parsed, all give false. A binding error is logged and also gives false.
            var section = _configuration.GetSection("FeatureManagement");
            if (section.Exists())
            {
                var value = section.GetValue<bool>("DisableHubConnection", false);
                if (value)
                {
                    _logger.LogInformation("Feature flag 'DisableHubConnection' is enabled");
                }
                return value;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to read DisableHubConnection feature flag, defaulting to false");
        }

        return false;
    }

    private bool ReadUseValidationFlag()
    {
        try
        {
            // This flag defaults to true, the opposite of the flag above. A missing section, a
            // missing key or a read failure all leave validation enabled.
            var section = _configuration.GetSection("HubSDKConfig");
            if (section.Exists())
            {
                var value = section.GetValue<bool>("UseValidation", true);
                return value;
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to read UseValidation flag, defaulting to true");
        }

        return true;
    }
}
