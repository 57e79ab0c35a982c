/*
 * Calls a GHub server's OAuth endpoints through the injected HttpClient. GetAccessTokenAsync
 * exchanges a username and password for an access token, and GetServiceTokenAsync takes such a
 * token and returns a service token for a given audience. IsGHubUrlValidAsync checks that a base
 * URL answers the OpenID discovery request. Each method adds fixed paths to the base URL by plain
 * string concatenation, so a trailing slash on the URL produces a double slash. The token methods
 * log and rethrow failures, while the validity check turns every failure into false.
 */
using System.Net;
using System.Text.Json;
using System.Web;
using Alvezo.GHub.Sdk.Extensions;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Services;

public class GIdentityClient:IGIdentityClient
{
    private readonly ILogger logger;
    private readonly HttpClient httpClient;
    

    public GIdentityClient(ILogger<GIdentityClient> logger, HttpClient httpClient )
    {
        
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
    }
    
    public async Task<string?> GetAccessTokenAsync(string gHubUrl, string user, string password)
    {
        try
        {
            if (string.IsNullOrEmpty(gHubUrl))
            {
                logger.LogErrorAndThrow("GetAccessToken failed. {0}", "GHubUrl is empty");
            }
            // The token endpoint receives the credentials as form content built by ToForm, not as
            // JSON.
            using var request = new HttpRequestMessage(HttpMethod.Post, $"{gHubUrl}/api/v1/OAuth/token");

            var reqObj = new TokenRequest
            {
                Username = user,
                Password = password,
            };
            
            // Set the form content
            request.Content = reqObj.ToForm();
            
            using(var response = await httpClient.SendAsync(request))
            {
                // We allow 400 Bad Request to return the error response
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.BadRequest)
                {
                    // Only statuses outside 200–299 throw here, so 2xx codes other than 200 fall
                    // through to body parsing just like 200 and 400.
                    response.EnsureSuccessStatusCode();
                }

                var content = await response.Content.ReadAsStringAsync();
                
                // The error shape is tried before the token shape. A body that parses as
                // ErrorResponse is reported as a failure whatever its status was, using "unknown
                // error" when it has no message.
                if (JsonExtensions.TryDeserialize<ErrorResponse>(content, out var errorResponse))
                {
                    logger.LogErrorAndThrow("GetAccessToken failed. Error response received {0}", errorResponse?.ErrorMessage ?? "unknown error");
                }

                if (!JsonExtensions.TryDeserialize<TokenResponse>(content, out var resultObj))
                {
                    logger.LogErrorAndThrow("GetAccessToken failed.{0} " + content, "Unknown response received");
                }
                if(resultObj == null)
                {
                    logger.LogErrorAndThrow("Token is NULL. " + content, "Unknown response received"); 
                }
                
                // access_token may itself be null, which the nullable return type passes on to the
                // caller.
                return ((TokenResponse)resultObj).access_token;
            }

        }
        catch (Exception ex)
        {
            // Every failure, including those reported inside the try, is logged here and rethrown
            // unchanged.
            logger.LogError($"GetAccessToken failed. {ex}");
            throw;
        }

    }
    
    public async Task<string?> GetServiceTokenAsync(string gHubUrl, string accessToken, string audience)
    {

        try
        {
            if (string.IsNullOrEmpty(gHubUrl))
            {
                logger.LogErrorAndThrow("GetServiceToken failed. {0}", "GHubUrl is empty");
            }
             // Build the URI with query parameter
            var uriBuilder = new UriBuilder($"{gHubUrl}/api/v1/OAuth/serviceToken");
            // ParseQueryString plus the indexer set or replace the audience parameter, and
            // ToString URL-encodes it. For example, an audience of x&y is sent as audience=x%26y.
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            query["audience"] = audience;
            uriBuilder.Query = query.ToString();
            var requestUri = uriBuilder.ToString();
            
            using var request = new HttpRequestMessage(HttpMethod.Get,requestUri);

            // With an empty token the request goes out with no Authorization header at all.
            if(string.IsNullOrEmpty(accessToken) == false)
            {
                request.Headers.Add("Authorization", $"Bearer {accessToken}");
            }


            using(var response = await httpClient.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();

                // The whole body is returned as-is, without JSON parsing, so any quoting or
                // wrapping the server adds stays in the returned token.
                var serviceToken = await response.Content.ReadAsStringAsync();

                return serviceToken;
            }

        }
        catch (Exception ex)
        {
            logger.LogError($"GetServiceToken failed. {ex}");
            throw;
        }
    }
    
    public async Task<bool> IsGHubUrlValidAsync(string gHubUrl)
    {
        try
        {
            if (string.IsNullOrEmpty(gHubUrl))
            {
                // An empty URL is rejected without sending a request and without logging.
                return false;
            }
            // Probes the OpenID Connect discovery document. Any non-2xx status makes
            // EnsureSuccessStatusCode throw, and the catch turns that into false.
            using var request = new HttpRequestMessage(HttpMethod.Get,gHubUrl + "/.well-known/openid-configuration");

            using(var response = await httpClient.SendAsync(request))
            {
                response.EnsureSuccessStatusCode();
                return true;
            }
       
           
        }
        catch (Exception ex)
        {
            // Network errors, timeouts and malformed URIs also land here, so this method reports
            // failure only through its result.
            logger.LogError($"IsGHubUrlValid failed. {ex}");
            return false;
        }
    }
}
