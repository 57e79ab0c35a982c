/*
 * Turns a version range, given as one string, two strings or an ApiRange, into the version list
 * produced by ApiHelper and passes it to AdvertiseApiVersionsAttribute.
 */
using Alvezo.Modules.Attributes.Helper;
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Shared.Modules.Attributes;

public class ApiVersionRangeAttribute : AdvertiseApiVersionsAttribute
{
    /// <summary>
    /// MapToControllerApiVersionRangeAttribute reads this single-string form back from controller
    /// types, so that attribute depends on this constructor being used.
    /// </summary>
    public ApiVersionRangeAttribute(string versionFromTo)
        : base(ApiHelper.ConvertFromToVersionStringToList(versionFromTo))
    {
    }

    public ApiVersionRangeAttribute(string fromVersion, string toVersion)
        : base(
            ApiHelper.ConvertFromToVersionStringToList(fromVersion, toVersion)
        )
    {
    }

    public ApiVersionRangeAttribute(ApiRange range)
        : base(
            ApiHelper.ConvertFromToVersionStringToList(range.From, range.To)
        )
    {
    }
}
