using Alvezo.GHub.Sdk.Models;

using System.Net.Http.Headers;

namespace Alvezo.GHub.Sdk.Extensions;


/// <summary>
/// Extension methods for creating form-data content for HTTP requests.
/// </summary>
public static class FromFormExtensions
{
    private const string _undefined = "undefined";

    /// <summary>
    /// Creates a multipart form-data content containing username and password for token requests.
    /// </summary>
    /// <param name="tokenRequest">The token request containing username and password.</param>
    /// <returns>A <see cref="MultipartFormDataContent"/> with username and password fields.</returns>
    public static MultipartFormDataContent ToForm(this TokenRequest tokenRequest)
    {
        var formData = new MultipartFormDataContent();

        // A null username or password is sent as the literal text "undefined" rather than omitted,
        // so the server receives a value it can reject.
        formData.Add(new StringContent(tokenRequest.Username ?? _undefined), "Username");
        formData.Add(new StringContent(tokenRequest.Password ?? _undefined), "Password");

        return formData;
    }
}
