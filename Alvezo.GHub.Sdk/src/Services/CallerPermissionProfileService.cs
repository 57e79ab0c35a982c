#pragma warning disable CS1591 // Suppress XML documentation warnings for public members (includes properties, constructors, and methods)

using System.Net.Http;
using GHub.Identity.Core.Extensions;
using Alvezo.GHub.Sdk.Extensions;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Alvezo.GHub.Sdk.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Services;

/// <summary>
/// Service for retrieving the caller's permission profile from the GHub API.
/// </summary>
public class CallerPermissionProfileService : ICallerPermissionProfileService
{
    /// <summary>
    /// This is the named client "GHubHttpClient". The relative request path below only resolves if
    /// that client registration sets a BaseAddress.
    /// </summary>
    private readonly HttpClient httpClient;
    private readonly ILogger<CallerPermissionProfileService> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="CallerPermissionProfileService"/> class.
    /// </summary>
    /// <param name="httpClientFactory">The factory for creating HTTP clients.</param>
    /// <param name="logger">The logger instance.</param>
    /// <exception cref="ArgumentNullException">Thrown if the logger is null.</exception>
    public CallerPermissionProfileService(IHttpClientFactory httpClientFactory,
        ILogger<CallerPermissionProfileService> logger)
    {
        this.httpClient = httpClientFactory.CreateClient("GHubHttpClient");
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Gets the caller's permission profile using the provided HTTP request to extract the access token.
    /// </summary>
    /// <param name="httpRequest">The HTTP request containing the access token.</param>
    /// <returns>The caller's permission profile, or an empty profile if retrieval fails.</returns>
    public async Task<PermissionProfile> GetCallerPermissionProfileAsync(HttpRequest httpRequest)
    {
        try
        {
            string? accessToken = httpRequest.GetAccessToken();

            if (string.IsNullOrEmpty(accessToken))
            {
                logger.LogError("No Access Token");
                return PermissionProfile.EmptyPermissionProfile();
            }

            using var request = new HttpRequestMessage(HttpMethod.Get, "api/v1/oauth/permission-profile");
            request.SetAuthorizationHeader(accessToken);
            using var response = await this.httpClient.SendAsync(request);
            response.EnsureSuccessStatusCode();
            var responseContent = await response.Content.ReadAsStringAsync();

            // Whether LogErrorAndThrow actually throws decides if execution can go on past these
            // checks. Any exception it raises lands in the catch below.
            if (!responseContent.TryDeserialize(out PermissionProfile? permissionProfile))
            {
                logger.LogErrorAndThrow("GetCallerPermissionProfile failed.{0}", "Unknown response received");
            }

            if (permissionProfile is null)
            {
                logger.LogErrorAndThrow("GetCallerPermissionProfile - permissionProfile == null", "Unknown response received");
            }

            return permissionProfile;
        }
        catch(Exception ex)
        {
            // Interpolates the full exception, stack trace included, into the message rather than
            // passing it as the exception argument.
            logger.LogError($"GetCallerPermissionProfile failed. {ex}");
        }
        
        return PermissionProfile.EmptyPermissionProfile();
    }
}
