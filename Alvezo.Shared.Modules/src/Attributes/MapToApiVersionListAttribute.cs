using System;
using Alvezo.Modules.Attributes.Helper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Versioning;

namespace Alvezo.Shared.Modules.Attributes;

/// <summary>
/// This Attribute maps actions to versions is useful when you have methods that are only supported in some, but not all versions of an Api.
/// As the default Apply behavior is intersect, the methods would not be reported in Swagger for these versions.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class MapToApiVersionListAttribute: ApiVersionsBaseAttribute, IApiVersionProvider
{
    /// <summary>
    /// This Attribute maps actions to versions is useful when you have methods that are only supported in some, but not all versions of an Api.
    /// As the default Apply behavior is intersect, the methods would not be reported in Swagger for these versions.
    /// <param name="versionList">comma separated list of ApiVersions (strings)</param>
    /// </summary>
    public MapToApiVersionListAttribute(string versionList)
        : base(ApiHelper.ToVersion(versionList.Split(",")))
    {
    }

    /// <summary>
    /// The list is split on commas only, so each entry goes to ApiHelper.ToVersion exactly as
    /// written. Mapped selects the action only for these versions instead of advertising them.
    /// </summary>
    ApiVersionProviderOptions IApiVersionProvider.Options => ApiVersionProviderOptions.Mapped;
}
