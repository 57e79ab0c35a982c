using System.Threading.Tasks;

namespace Alvezo.GHub.Sdk.Interfaces
{
    /// <summary>
    /// Checks a hub URL and obtains user access tokens and audience-bound service tokens from it.
    /// </summary>
    public interface IGIdentityClient
    {
        /// <summary>
        /// Checks if the specified GHub URL is valid.
        /// </summary>
        /// <param name="gHubUrl">The URL of the GHub instance to check.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains true if the URL is valid and false otherwise.</returns>
        Task<bool> IsGHubUrlValidAsync(string gHubUrl);

        /// <summary>
        /// Gets the access token for the specified GHub URL and user credentials.
        /// </summary>
        /// <param name="gHubUrl">The URL of the GHub instance.</param>
        /// <param name="user">The username of the user.</param>
        /// <param name="password">The password of the user.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the access token.</returns>
        Task<string> GetAccessTokenAsync(string gHubUrl, string user, string password);

        /// <summary>
        /// Gets the service token for the specified GHub URL, access token, and audience.
        /// </summary>
        /// <param name="gHubUrl">The URL of the GHub instance.</param>
        /// <param name="accessToken">The access token.</param>
        /// <param name="audience">The audience for which the service token is requested.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the service token.</returns>
        Task<string> GetServiceTokenAsync(string gHubUrl, string accessToken, string audience);
    }
}
