using Alvezo.Modules.DefaultServices.Ports;
using Alvezo.Modules.Registration.DefaultConfigurations;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using Microsoft.AspNetCore.Mvc.Versioning;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

using Swashbuckle.AspNetCore.SwaggerGen;

using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;

namespace Alvezo.Modules.Registration;

internal static class DefaultConfigurationHelpers
{
    /// <summary>
    /// Derives the newest and oldest major.minor from the described API versions, stores them, and
    /// throws ArgumentException when the default version lies outside that span.
    /// </summary>
    public static void SetStaticApiVersionInfo(ProductVersionInfo info, IReadOnlyList<ApiVersionDescription> desc, IServiceProvider provider)
    {
        var logger = provider.GetRequiredService<ILogger<DefaultConfiguration>>();
        var appDescriptionConfigure = provider.GetRequiredService<IApplicationDescriptionConfigure>();

        // An Invalid default falls back to 1.0.
        var defaultApiVersion = info.Default != DefaultApiVersion.Invalid ? info.Default : new DefaultApiVersion(1, 0);
        // With no descriptions, or none carrying a major version, the result is -1.
        var latestMajor = desc.Max(s => s.ApiVersion.MajorVersion) ?? -1;
        // Minor version of found max major version?
        var latestMinor = -1;
        if (latestMajor >= 0)
        {
            // The minor is taken only among versions sharing the newest major; a missing minor
            // counts as -1.
            latestMinor = desc.Where(s => s.ApiVersion.MajorVersion == latestMajor)
                .Max(s => s.ApiVersion.MinorVersion ?? -1);
        }

        var oldestMajor = desc.Min(s => s.ApiVersion.MajorVersion) ?? -1;
        // Minor version of found min major version?
        var oldestMinor = -1;
        if (oldestMajor >= 0)
        {
            oldestMinor = desc.Where(s => s.ApiVersion.MajorVersion == oldestMajor)
                .Min(s => s.ApiVersion.MinorVersion ?? -1);
        }
        
        appDescriptionConfigure.ApiVersionInfoScannedFromModules = new ApiVersionInfo(latestMajor, latestMinor, oldestMajor, oldestMinor);
        logger.LogInformation("Default api:   {DefaultApiMajor}.{DefaultApiMinor}", defaultApiVersion.Major, defaultApiVersion.Minor);
        logger.LogInformation("ApiVersion found: {latestMajor}.{latestMinor}-{oldestMajor}.{oldestMinor}",
            latestMajor, latestMinor, oldestMajor, oldestMinor);

        var isDefaultOutOfRange = false;
        // The flag is true when the default lies outside the range; it then triggers the exception
        // below.
        if (defaultApiVersion.Major > latestMajor || defaultApiVersion.Major < oldestMajor)
        {
            isDefaultOutOfRange = true;
        }
        else
        {
            // Check if larger version has minor version that is larger than the maximum found minor version
            if (defaultApiVersion.Major == latestMajor)
            {
                // Example: found range 2.1-1.0, default 2.3 gives 3 > 1, so it is rejected.
                if (defaultApiVersion.Minor > latestMinor) isDefaultOutOfRange = true;
            }
            // Check if older version has a minor version that is smaller than the minimum found minor version
            if (defaultApiVersion.Major == oldestMajor)
            {
                // Example: found range 2.1-1.5, default 1.2 gives 2 < 5, so it is rejected.
                if (defaultApiVersion.Minor < oldestMinor) isDefaultOutOfRange = true;
            }
        }

        if (isDefaultOutOfRange)
            throw new ArgumentException($"Invalid default version set: {defaultApiVersion.Major}.{defaultApiVersion.Minor} not in range of {latestMajor}.{latestMinor}-{oldestMajor}.{oldestMinor}");
    }
}
