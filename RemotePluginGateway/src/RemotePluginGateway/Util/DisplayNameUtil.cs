/*
 * Produces display names in two ways. Plugin names are made unique against existing names that
 * share the prefix by appending a space and a counter. Media channel names are the plugin name
 * plus a three-digit, one-based number, and a rename changes a channel name only while it still
 * equals that default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RemotePluginGateway.API.Service.Database;

namespace RemotePluginGateway.Util;

public static class DisplayNameUtil
{
    // used to create a unique plugin display name
    public static string GetUniquePluginDisplayName(IPluginsRepository pluginsRepository, string displayName)
    {
        return GetUniqueDisplayName(
            prefix => pluginsRepository
                .FindByDisplayNamePrefix(prefix)
                .Select(e=>e.DisplayName ?? string.Empty)
                .ToList(),
            displayName);
    }

    /// <summary>
    /// The counter starts one past the number of names already suffixed with a space, then steps up
    /// until it is free. For example, with {"Mixer", "Mixer 1"} the result is "Mixer 2". With
    /// {"Mixer", "Mixer 2"} it tries "Mixer 2" first, finds it taken, and returns "Mixer 3".
    /// </summary>
    public static string GetUniqueDisplayName(Func<string, List<string>> getNamesByPrefix, string displayName)
    {
        var prefix = displayName;
        
        var names = getNamesByPrefix(prefix);
        if (!names.Any()) return displayName;
        // Prefix matches alone are no conflict: "Mixer" is still free when only "Mixer 1" exists.
        if (!names.Contains(displayName)) return displayName;
        
        var nameWithoutCounter = $"{displayName} ";
        var counter = 1 + names.Count(e => e.StartsWith(nameWithoutCounter));
        do
        {
            displayName = $"{nameWithoutCounter}{counter}";
            counter++;
        } while (names.Contains(displayName));

        return displayName;
    }

    public static string GetMediaChannelDisplayName(string pluginName, int localId)
    {
        // A zero-based localId 0 gives "Name 001". D3 only pads, so localId 999 gives "Name 1000".
        return $"{pluginName} {localId + 1:D3}";
    }

    public static string UpdateMediaChannelDisplayName(string channelName, string oldPluginName,
        string newPluginName, int localId)
    {
        // Only a name equal to the old default is rewritten, so names users changed by hand are
        // kept. A null channelName comes back as an empty string.
        if (channelName == GetMediaChannelDisplayName(oldPluginName, localId))
        {
            return GetMediaChannelDisplayName(newPluginName, localId);
        }

        return channelName ?? "";
    }
}
