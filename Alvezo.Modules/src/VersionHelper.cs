namespace Alvezo.Modules;

using System;

public class VersionHelper
{
    /// <summary>
    ///     Converts a string containing a version number into a Major and Minor value tupel
    /// </summary>
    /// <param name="version">string representation of Version number: for instance "1.1"</param>
    /// <exception cref="ArgumentException">if format of string is not from type Major.Minor</exception>
    public static (int Major, int Minor) StringToMajorMinor(string version)
    {
        string[] majorMinor = version.Split(".");
        // Text without a dot throws here.
        if (majorMinor.Length <= 1)
        {
            throw new ArgumentException("Invalid version " + version);
        }

        // Parts after the second are ignored, so "1.2.3" gives (1, 2). Empty or non-numeric parts
        // make int.Parse throw.
        return (int.Parse(majorMinor[0]), int.Parse(majorMinor[1]));
    }
}
