/*
 * Maps a SecureStorageScope to a base folder. LocalMachine gets a fixed Linux path or the common
 * application-data folder, and CurrentUser gets the roaming application-data folder.
 */
namespace Alvezo.Modules.Feature.SecureStorage;

using System;
using System.Runtime.InteropServices;

public enum SecureStorageScope
{
    LocalMachine,
    CurrentUser,
}

public static class SecureStorageTools
{
    public static string GetLocalPath(SecureStorageScope scope)
    {
        // Non-Linux platforms, Windows included, fall through to CommonApplicationData for machine
        // scope.
        if (scope == SecureStorageScope.LocalMachine)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                return "/var/lib/securestorage";
            }
            else
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }
        else if (scope == SecureStorageScope.CurrentUser)
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }
        else
        {
            // Reached only for values cast into the enum outside its two named members.
            throw new NotImplementedException($"The scope '{scope}' is not implemented.");
        }
    }
}
