/*
 * Writes the access token and refresh token from a TokenResponse into the outgoing response as two
 * HttpOnly, Secure, SameSite=Lax cookies.
 */
using Alvezo.GHub.Sdk.Models;

using Microsoft.AspNetCore.Http;

namespace Alvezo.GHub.Sdk.Extensions;

public static class HttpResponseExtentions
{
    private const string _accessToken = "Authorization";
    private const string _refreshToken = "refresh";

    /// <summary>
    /// Each cookie's expiry is the current UTC time plus its own lifetime in seconds. For example,
    /// an expires_in of 3600 makes the access cookie expire one hour after this call, regardless of
    /// the refresh cookie's lifetime.
    /// </summary>
    public static void UpdateResponseCookies(this HttpContext httpContext, TokenResponse tokenResponse)
    {
        // Update access token cookie
        httpContext.Response.Cookies.Append(
            _accessToken,
            tokenResponse.access_token,
            new CookieOptions
            {
                HttpOnly = true,
                Secure = true,
                SameSite = SameSiteMode.Lax,
                Expires = DateTimeOffset.UtcNow.AddSeconds(tokenResponse.expires_in)
            }
        );

        // Update refresh token cookie
        httpContext.Response.Cookies.Append(
            _refreshToken,
            tokenResponse.refresh_token,
            new CookieOptions
            {
                HttpOnly = true,
                Secure = true,
                SameSite = SameSiteMode.Lax,
                Expires = DateTimeOffset.UtcNow.AddSeconds(tokenResponse.refresh_token_expires_in)
            }
        );
    }
}
