/*
 * Turns version strings of the form major.minor into ApiVersion values, either one at a time, as
 * arrays, or by expanding a dash-separated range such as "2.0-2.2" into every minor version
 * between its ends. The range overload splits the string and passes both ends to the two-argument
 * overload, which checks them and builds the list.
 */
using Microsoft.AspNetCore.Mvc;

namespace Alvezo.Modules.Attributes.Helper;


public static class ApiHelper
{

    public const string Versions = "2.0, 2.1, 2.2";

    /// <summary>
    /// Only the first two dot-separated parts are read, so "2.1.5" gives 2.1. A string without a
    /// dot fails on numbers[1], and non-numeric parts throw from int.Parse.
    /// </summary>
    public static ApiVersion ToVersion(string apiVersion)
    {
        var numbers = apiVersion.Split(".");
        var major = int.Parse(numbers[0]);
        var minor = int.Parse(numbers[1]);
        return new ApiVersion(major, minor);
    }
    public static ApiVersion[] ToVersion(string[] apiVersion)
    {
        return apiVersion.Select(s => ToVersion(s)).ToArray();
    }

    public static ApiVersion[] ConvertFromToVersionStringToList(string fromToString)
    {
        var array = fromToString.Trim().Split("-");
        // A string without a dash gives one element and is rejected here. Anything after a second
        // dash is ignored.
        if (array.Length <= 1) throw new ArgumentException("Invalid range string argument: " + fromToString);
        return ConvertFromToVersionStringToList(array[0],array[1]);

    }
    public static ApiVersion[] ConvertFromToVersionStringToList(string fromVersion, string toVersion)
    {
        var fromMinorVersion = int.Parse(fromVersion.Split(".")[1]);
        var toMinorsVersion = int.Parse(toVersion.Split(".")[1]);
        var toMajorVersion = int.Parse(toVersion.Split(".")[0]);
        var fromMajorVersion = int.Parse(fromVersion.Split(".")[0]);
        if (fromMajorVersion != toMajorVersion)
        {
            throw new ArgumentException($"Major versions of [from] {fromVersion} [to] {toVersion} are not equal");
        }

        if (fromMinorVersion > toMinorsVersion)
        {
            throw new ArgumentException($"Minor versions of [from] " + fromVersion + " is higher than [to] " + toVersion);
        }

        var list = new List<ApiVersion>();
        // Both ends are inclusive: "2.0" to "2.2" gives 2.0, 2.1 and 2.2, and equal ends give a
        // single version.
        for (int minorVer = fromMinorVersion; minorVer <= toMinorsVersion; minorVer++)
        {
            list.Add(new ApiVersion(toMajorVersion, minorVer));
        }

        return list.ToArray();
    }
}
