namespace Alvezo.GHub.Sdk.Services
{
    /// <summary>
    /// Interface for feature flag checks
    /// </summary>
    public interface IFeatureFlagService
    {
        /// <summary>
        /// Checks if the SSL validation is enabled
        /// </summary>
        /// <returns><c>true</c> if the SSL validation is enabled, <c>false</c> otherwise</returns>
        bool IsSslValidationEnabled();

        /// <summary>
        /// Checks if the hub connection is disabled
        /// </summary>
        /// <returns><c>true</c> if the hub connection is disabled, <c>false</c> otherwise</returns>
        bool IsHubConnectionDisabled();
    }
}
