using Alvezo.GHub.Sdk.Utils;
using Microsoft.AspNetCore.Http;
using System.Net.Http.Headers;

namespace GHub.Identity.Core.Extensions;

/// <summary>
/// Bearer token helpers of the hub's identity library: the token comes from the Authorization header
/// or, failing that, from the Authorization cookie the hub sets.
/// </summary>
public static class TokenExtensions
{
    public static string? GetAccessToken(this HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return header.Substring("Bearer ".Length).Trim();
        return request.Cookies.TryGetValue(HubConstants.Cookie.Authorization, out var cookie) ? cookie : null;
    }

    public static void SetAuthorizationHeader(this HttpRequestMessage request, string accessToken)
    {
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
    }
}
