/*
 * Method attribute that maps an action to the version range declared on another controller type
 * through ApiVersionRangeAttribute, optionally only from a first supported version upward. The
 * range is read by reflection when this attribute is instantiated, so a type without that
 * attribute, or with an empty range, throws ArgumentException at that point.
 */
using Alvezo.Modules.Attributes.Helper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Versioning;
using System;
using System.Linq;

namespace Alvezo.Shared.Modules.Attributes;

[AttributeUsage(AttributeTargets.Method)]
public class MapToControllerApiVersionRangeAttribute: ApiVersionsBaseAttribute, IApiVersionProvider
{
    public MapToControllerApiVersionRangeAttribute(Type classT)
        : base(GetApiVersionOfClass(classT))
    {
    }

    public MapToControllerApiVersionRangeAttribute(Type classT, string firstSupportedVersion)
        : base(GetApiVersionOfClassHigherEqualThan(classT, firstSupportedVersion))
    {
    }

    private static ApiVersion[] GetApiVersionOfClassHigherEqualThan(
        Type classT,
        string firstSupportedVersion
    )
    {
        var first = ApiHelper.ToVersion(firstSupportedVersion);
        var apiVersions = GetApiVersionOfClass(classT);

        // Keeps versions at or above the first supported one. For example, with first 2.1 and
        // controller versions 1.5, 2.0, 2.1 and 3.0, the result is 2.1 and 3.0.
        return apiVersions
               .Where(
                   v =>
                       v.MajorVersion > first.MajorVersion
                       || (v.MajorVersion == first.MajorVersion
                           && v.MinorVersion >= first.MinorVersion)
               )
               .ToArray();
    }

    private static ApiVersion[] GetApiVersionOfClass(Type classT)
    {
        // CustomAttributes matches the exact attribute type only, and only the first match is
        // used. Its first constructor argument must hold the whole range as one string, as taken
        // by ApiVersionRangeAttribute(string).
        var customAttributes = classT
                               .CustomAttributes
                               .Where(a => a.AttributeType.Equals(typeof(ApiVersionRangeAttribute)));
        var attributeData = customAttributes.FirstOrDefault();
    
        if (attributeData is null)
            throw new ArgumentException("Invalid referenced class type in attribute ControllerApiVersionRangeAttribute");

        var versionStr = (string)attributeData.ConstructorArguments.FirstOrDefault().Value;
        if (string.IsNullOrEmpty(versionStr))
            throw new ArgumentException("Invalid api range in attribute ControllerApiVersionRangeAttribute");

        var apiVersions = ApiHelper.ConvertFromToVersionStringToList(versionStr);
        return apiVersions;
    }

    ApiVersionProviderOptions IApiVersionProvider.Options => ApiVersionProviderOptions.Mapped;
}
