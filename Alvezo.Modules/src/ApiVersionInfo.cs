/*
 * Pairs the latest API version with the oldest one still supported, built from numbers, from the
 * version structs, or parsed from text. Each constructor that takes no oldest version falls back
 * to OldestSupportedApi.Default, which is 1.0.
 */
namespace Alvezo.Modules;

using System;

public record ApiVersionInfo
{
    /// <summary>
    /// Sentinel value with both versions at -1.-1.
    /// </summary>
    public static readonly ApiVersionInfo Invalid = new(LatestApi.Invalid, OldestSupportedApi.Invalid);

    public ApiVersionInfo(int latestMajor, int latestMinor)
    {
        Latest = new LatestApi(latestMajor, latestMinor);
        OldestSupported = OldestSupportedApi.Default;
    }

    public ApiVersionInfo(int latestMajor, int latestMinor, int oldestMajor, int oldestMinor)
    {
        Latest = new LatestApi(latestMajor, latestMinor);
        OldestSupported = new OldestSupportedApi(oldestMajor, oldestMinor);
    }

    public ApiVersionInfo(LatestApi latest, OldestSupportedApi oldest)
    {
        Latest = latest;
        OldestSupported = oldest;
    }

    public ApiVersionInfo(LatestApi latest)
    {
        Latest = latest;
        OldestSupported = OldestSupportedApi.Default;
    }

    public ApiVersionInfo(string apiVersion)
    {
        string input = apiVersion.Trim();

        // A hyphen separates latest from oldest, so "2.3-1.0" gives Latest 2.3 and OldestSupported
        // 1.0. Any text after a second hyphen is ignored, and a part without a dot throws
        // ArgumentException.
        if (input.Contains("-"))
        {
            string[] parts = input.Split('-');
            (int latestMajor, int latestMinor) = VersionHelper.StringToMajorMinor(parts[0]);
            (int oldestMajor, int oldestMinor) = VersionHelper.StringToMajorMinor(parts[1]);

            Latest = new LatestApi(latestMajor, latestMinor);
            OldestSupported = new OldestSupportedApi(oldestMajor, oldestMinor);
        }
        else
        {
            (int latestMajor, int latestMinor) = VersionHelper.StringToMajorMinor(apiVersion);
            // Without a hyphen the whole text is the latest version, so "1.4" gives 1.4 with
            // oldest 1.0.
            Latest = new LatestApi(latestMajor, latestMinor);
            OldestSupported = OldestSupportedApi.Default;
        }
    }


    public LatestApi Latest { get; init; }
    public OldestSupportedApi OldestSupported { get; init; }
}
