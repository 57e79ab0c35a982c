/*
 * Resolves the permission profile of the caller behind an ASP.NET Core HTTP request,
 * asynchronously.
 */
using System.Threading.Tasks;
using Alvezo.GHub.Sdk.Models;
using Microsoft.AspNetCore.Http;

namespace Alvezo.GHub.Sdk.Interfaces
{
    public interface ICallerPermissionProfileService
    {
        Task<PermissionProfile> GetCallerPermissionProfileAsync(HttpRequest httpRequest);
    }
}
