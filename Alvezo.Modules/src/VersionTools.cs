/*
 * Finds the running program's executable path and reads the product or file version from that
 * file's version resource. ExecutableNameWithExtension feeds both readers, and each reader returns
 * "-1.-1" when the file is absent or the field is null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;

namespace Alvezo.Modules;

public class VersionTools
{
    public static string ExecutableNameWithoutExtension()
    {
        return Path.GetFileNameWithoutExtension(ExecutableNameWithExtension());
    }

    public static string ExecutableNameWithExtension()
    {
        string uName = Assembly.GetEntryAssembly()?.Location;

        // The fallback is a bare name such as "App.exe", so File.Exists later resolves it against
        // the current directory.
        return !string.IsNullOrEmpty(uName) ? uName : ((System.AppDomain.CurrentDomain.FriendlyName ?? Process.GetCurrentProcess().ProcessName) + ".exe");
    }

    public static string ProductVersionFromFile()
    {
        string uName = ExecutableNameWithExtension();
        if (null != uName && File.Exists(uName))
        {
            return FileVersionInfo.GetVersionInfo(uName).ProductVersion ?? "-1.-1";
        }

        return "-1.-1";
    }

    /// <summary>
    /// Returns the product version, not the file version.
    /// </summary>
    public static string FromFile()
    {
        return ProductVersionFromFile();
    }

    public static string FileVersionFromFile()
    {
        string uName = ExecutableNameWithExtension();
        if (null != uName && File.Exists(uName))
        {
            return FileVersionInfo.GetVersionInfo(uName).FileVersion ?? "-1.-1";
        }

        return "-1.-1";
    }
}
