/*
 * Runs in an HttpClient handler pipeline and adds a Bearer Authorization header built from the
 * registration options' token before passing each request to the inner handler. A header the
 * caller already set is left alone, and nothing is added while the token is null or empty.
 */
using Alvezo.GHub.Sdk.Models;
using Microsoft.Extensions.Logging;

namespace Alvezo.GHub.Sdk.Handlers;

/// <summary>
/// DelegatingHandler that adds Service Token to Authorization header
/// </summary>
public class ServiceTokenAuthenticationHandler : DelegatingHandler
{
    private readonly GHubServiceRegistrationOptions _registrationOptions;
    private readonly ILogger<ServiceTokenAuthenticationHandler> _logger;

    public ServiceTokenAuthenticationHandler(
        GHubServiceRegistrationOptions registrationOptions,
        ILogger<ServiceTokenAuthenticationHandler> logger)
    {
        _registrationOptions = registrationOptions ?? throw new ArgumentNullException(nameof(registrationOptions));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    protected override async Task<HttpResponseMessage> SendAsync(
        HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        // Add Service Token to Authorization header if not already present
        if (!request.Headers.Contains("Authorization") &&
            !string.IsNullOrEmpty(_registrationOptions.Token))
        {
            // The token is read from the options object on every request rather than copied in the
            // constructor.
            request.Headers.Add("Authorization", $"Bearer {_registrationOptions.Token}");
            _logger.LogDebug("Added Service Token to Authorization header for request to {Uri}", request.RequestUri);
        }

        var response = await base.SendAsync(request, cancellationToken);
        return response;
    }
}
