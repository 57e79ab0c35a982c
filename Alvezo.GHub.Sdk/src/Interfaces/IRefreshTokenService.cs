using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;

namespace Alvezo.GHub.Sdk.Interfaces
{
    /// <summary>
    /// Interface for refreshing tokens.
    /// </summary>
    public interface IRefreshTokenService
    {
        /// <summary>
        /// Refreshes the token using the provided refresh token.
        /// </summary>
        /// <param name="refreshToken">The refresh token to use for refreshing the token.</param>
        /// <returns>The response containing the refreshed token.</returns>
        Task<TokenResponse> RefreshTokenAsync(string refreshToken);
    }
}
