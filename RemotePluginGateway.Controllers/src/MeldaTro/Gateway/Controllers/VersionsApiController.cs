/*
 * Reports the API and gateway versions by reading the assembly references recorded in the running
 * assembly's metadata. It matches two of them by exact name and formats each as major.minor.build.
 * No I/O is done, so the result is returned as an already completed task.
 */
using System.Linq;
using Alvezo.Apis.SystemInfoData;

namespace MeldaTro.Gateway.Controllers;

using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.Reflection;

[GHub.Identity.Api.Filters.AuthorizePermissionAttribute("d3b5f4e2-1c4a-4f6e-9f3a-2b8e5f6c7d8e", GHub.Identity.Api.Filters.PermissionType.Denied)]
public class VersionsApiController : IVersionsController
{
    public Task<GetVersionResult> GetVersionAsync(CancellationToken cancellationToken = default)
    {
        AssemblyName[] referencedAssemblies = Assembly.GetExecutingAssembly().GetReferencedAssemblies();

        // A reference that is absent by this exact name gives null here and an empty string in the
        // response instead of an error.
        Version? apiVersion = referencedAssemblies.FirstOrDefault(a => a.Name == "remote-plugin-management")?.Version;
        Version? gatewayVersion = referencedAssemblies.FirstOrDefault(a => a.Name == "MeldaTro.Gateway.Api")?.Version;

        SystemVersion systemVersion = new()
        {
            APIversion = (apiVersion == null ? string.Empty : $"{apiVersion.Major}.{apiVersion.Minor}.{apiVersion.Build}"),
            Gateway = (gatewayVersion == null ? string.Empty : $"{gatewayVersion.Major}.{gatewayVersion.Minor}.{gatewayVersion.Build}")
        };

        return Task.FromResult(GetVersionResult.VersionInfo(systemVersion));
    }
}
