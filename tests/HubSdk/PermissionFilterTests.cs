using System.Net.Http.Json;
using System.Security.Claims;
using Alvezo.GHub.Sdk.Filters;
using Alvezo.GHub.Sdk.Interfaces;
using Alvezo.GHub.Sdk.Services;
using GHub.Identity.Api.Filters;
using HubStandIn;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.HubSdk;

public class PermissionFilterTests
{
    [Fact]
    public async Task AuthorizePermission_asks_the_hub_for_the_callers_permission_profile()
    {
        var (hub, url, _) = await HubRegistrationTests.StartHubAsync();
        try
        {
            var permission = Guid.NewGuid();
            async Task<IActionResult?> Check(string? token, bool doPermissionCheck = true)
            {
                var services = new ServiceCollection().AddLogging()
                    .AddScoped<ICallerPermissionProfileService, CallerPermissionProfileService>()
                    .AddSingleton<IPermissionCheckPolicy>(new FeatureFlagPermissionCheckPolicy(doPermissionCheck));
                services.AddHttpClient("GHubHttpClient", c => c.BaseAddress = new Uri(url));
                var http = new DefaultHttpContext { RequestServices = services.BuildServiceProvider() };
                if (token != null) http.Request.Headers.Authorization = "Bearer " + token;
                var context = new AuthorizationFilterContext(new ActionContext(http, new RouteData(), new ActionDescriptor()), []);
                await new AuthorizePermissionAttribute(permission.ToString(), PermissionType.Api).OnAuthorizationAsync(context);
                return context.Result;
            }
            var user = Hub.CreateToken(url, "user-1", "hub", [], TimeSpan.FromHours(1));
            var service = Hub.CreateToken(url, "svc", "svc", [new Claim("Service", "svc")], TimeSpan.FromHours(1));

            Assert.Equal(403, Assert.IsType<StatusCodeResult>(await Check(user)).StatusCode);
            Assert.Equal(403, Assert.IsType<StatusCodeResult>(await Check(null)).StatusCode);
            Assert.Null(await Check(null, doPermissionCheck: false));
            Assert.Null(await Check(service));

            using var client = new HttpClient { BaseAddress = new Uri(url) };
            client.DefaultRequestHeaders.Authorization = new("Bearer", service);
            (await client.PutAsJsonAsync("api/v1/Permissions/batch?deleteNotExisting=false", new[] { new { id = permission, name = "p" } })).EnsureSuccessStatusCode();
            Assert.Null(await Check(user));
        }
        finally
        {
            await hub.StopAsync();
        }
    }
}
