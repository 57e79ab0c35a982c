/*
 * Method attribute that maps an action to every version ApiHelper derives from a from/to range,
 * given as two strings or as one string.
 */
using System;
using System.Linq;
using Alvezo.Modules.Attributes.Helper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Versioning;

namespace Alvezo.Shared.Modules.Attributes;

[AttributeUsage(AttributeTargets.Method)]
public class MapToApiVersionRangeAttribute: ApiVersionsBaseAttribute, IApiVersionProvider
{
    public MapToApiVersionRangeAttribute(string fromVersion, string toVersion)
        : base(ApiHelper.ConvertFromToVersionStringToList(fromVersion, toVersion))
    {
    }

    public MapToApiVersionRangeAttribute(string fromToVersion)
        : base(ApiHelper.ConvertFromToVersionStringToList(fromToVersion))
    {
    }

    /// <summary>
    /// Expands the range with the same helper the constructors use and returns the ToString form of
    /// each version.
    /// </summary>
    public static string[] BuildVersionStrings(string fromVersion, string toVersion)
    {
        return ApiHelper.ConvertFromToVersionStringToList(fromVersion, toVersion)
                        .Select(s => s.ToString())
                        .ToArray();
    }

    /// <summary>
    /// Reports the versions as mapped, so they apply to this single action rather than declaring
    /// versions for the whole controller.
    /// </summary>
    ApiVersionProviderOptions IApiVersionProvider.Options => ApiVersionProviderOptions.Mapped;
}
