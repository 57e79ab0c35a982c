/*
 * Serves two anonymous GET endpoints. One returns version information built from an injected
 * IApplicationDescription plus the running executable's file version; the other returns the
 * server's current local and UTC time. VersionInfoDto does all its work in its constructor,
 * flattening the product version, the default API version and the scanned API version range into
 * integers plus one summary string. No state is kept between requests.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Reflection;
using Alvezo.Modules.DefaultServices.Ports;
// ReSharper disable UnusedMember.Global

namespace Alvezo.Modules.DefaultControllers.InfoController {
    /// <summary>
    /// Reachable with or without a version segment, and exempt from API version matching.
    /// </summary>
    [Route("api/[controller]")]
    [Route("api/{version}/[controller]")]
    [ApiController]
    [AllowAnonymous]
    [ApiVersionNeutral]
    public class InfoController : ControllerBase {

        public InfoController() {}

        /// <summary>
        /// The description service is resolved from the request's services when the action runs.
        /// Its product info and scanned API range go straight to the VersionInfoDto constructor.
        /// </summary>
        [HttpGet("ApplicationVersion")]
        public ActionResult<VersionInfoDto> Get([FromServices] IApplicationDescription info) 
            => Ok(new VersionInfoDto(info.ProductVersionInfo, info.ApiVersionInfoScannedFromModules));

        [HttpGet("CurrentDateTime")]
        public ActionResult<CurrentDateTime> GetDateTime()
            => Ok(new CurrentDateTime());
    }

    public class CurrentDateTime {
        /// <summary>
        /// Each clock is read on its own when the object is created, so LocalTime and Utc may
        /// differ by a few ticks.
        /// </summary>
        public DateTimeOffset LocalTime { get; init; } = DateTimeOffset.Now;
        public DateTimeOffset Utc { get; init; } = DateTimeOffset.UtcNow;
    }

    public class VersionInfoDto
    {
        // ReSharper disable once InconsistentNaming
        public VersionInfoDto(ProductVersionInfo info, ApiVersionInfo scannedApiInfo) {
            ProductName = info.Product.Name;
            ProductMajorVersion = info.ProductVersion.Major;
            ProductMinorVersion = info.ProductVersion.Minor;
            var defaultApi = info.Default;
            DefaultApiMajor = defaultApi.Major;
            DefaultApiMinor = defaultApi.Minor;
            ApiLatestMajor = scannedApiInfo.Latest.Major;
            ApiLatestMinor = scannedApiInfo.Latest.Minor;
            ApiOldestSupportedMajor = scannedApiInfo.OldestSupported.Major;
            ApiOldestSupportedMinor = scannedApiInfo.OldestSupported.Minor;
            // This line reads the properties assigned above, so it must stay after them. For
            // example, product 3.1, latest API 2.4, oldest supported 1.0 and default 2.0 give
            // "Product: 3.1 Api: 2.4-1.0 Default: 2.0".
            VersionText = $"Product: {ProductMajorVersion}.{ProductMinorVersion} " +
                               $"Api: {ApiLatestMajor}.{ApiLatestMinor}-{ApiOldestSupportedMajor}.{ApiOldestSupportedMinor} " +
                               $"Default: {DefaultApiMajor}.{DefaultApiMinor}";
            Description = info.Description.Info;

            // Falls back to the calling assembly when there is no entry assembly, for example
            // under some test hosts.
            var exe = Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly();
            // The file version resource is read from the assembly's file on disk on every request.
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(exe.Location);
            // A missing file version shows as "Invalid" and a missing assembly name as "Unknown".
            ExecutableVersionNumber = fileVersionInfo.FileVersion?? "Invalid";
            ExecutableName = exe.FullName ?? "Unknown";
        }


        public string ProductName { get; set; }
        public int ProductMajorVersion { get; init; }
        public int ProductMinorVersion { get; init; }
        public int DefaultApiMajor { get; init; }
        public int DefaultApiMinor { get; init; }
        public int ApiLatestMajor { get; init; }

        public int ApiLatestMinor { get; init; }

        public int ApiOldestSupportedMajor { get; init; }

        public int ApiOldestSupportedMinor { get; init; }

        public string VersionText
        { get; init; }

        public string Description { get; init; }

        /// <summary>
        /// Holds the file version string of the executable, which is separate from the product
        /// version numbers supplied by the description service.
        /// </summary>
        public string ExecutableVersionNumber { get; set; }

        public string ExecutableName { get; set; }
    }
}
