using System.Text.RegularExpressions;

using Microsoft.OpenApi.Models;

using Swashbuckle.AspNetCore.SwaggerGen;

namespace Alvezo.Modules.Registration;

/// <summary>
/// Rewrites documented paths containing "api/{version}/info" to use the concrete version segment
/// taken from another path.
/// </summary>
internal class FilterInfoControllerVersionInfoDocumentFilter : IDocumentFilter
{
    /// <summary>
    /// Captures the first path segment after "/api/", whatever it holds.
    /// </summary>
    private static readonly Regex FilterVersion = new("\\/api\\/(?<version>[^\\/]*)");
    
    public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
    {
        // Fetch existing 'paths' entry that caused the falling back to 'v1' and fetch the version number.
        var infoPath = swaggerDoc.Paths.Where(x => x.Key.ToLower().Contains("api/{version}/info"))
                            .ToList();
        // A path that itself contains "{version}" can match here too; the captured version would
        // then be "{version}".
        var path = swaggerDoc.Paths.FirstOrDefault(x =>
            FilterVersion.Match(x.Key.ToLower()).Success);

        var version = string.Empty;
        // FirstOrDefault on a dictionary gives a default pair with a null key when nothing
        // matches.
        if (!string.IsNullOrEmpty(path.Key))

        {
            var match = FilterVersion.Match(path.Key);
            if (match.Success)
            {
                version = match.Groups["version"].Value;
            }
        }

        // if found something, replace the '{version}' token in path and operations by the versionNumber, then remove
        // the path with the '{version}' token
        if (!string.IsNullOrEmpty(version))
        {
            // infoPath was copied with ToList, so removing and adding entries does not disturb the
            // enumeration.
            infoPath.ForEach(x =>
            {
                swaggerDoc.Paths.Remove(x.Key);
                var realPath = x.Key.Replace("{version}", version);

                if (x.Value.Operations.Any())
                {
                    // Assumes a Get operation exists whenever any operation does; otherwise the
                    // indexer throws.
                    x.Value.Operations[OperationType.Get].Parameters = null;
                }

                x.Value.Parameters = null;
                swaggerDoc.Paths.Add(realPath, x.Value);
            });
        }
    }
}
