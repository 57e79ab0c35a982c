/*
 * Fills a missing ClientId with a new GUID and a missing LoaderName with "unknown" in a
 * configuration section, and returns true when either was written.
 */
using Microsoft.Extensions.Configuration;

namespace MeldaTro.PluginLoader.Util;

class SettingsPatch
{
    public static bool CheckEnsurePluginName(IConfigurationSection section)
    {
        bool saveSettings = false;
        try
        {
            string loaderName = section["LoaderName"];
            if (string.IsNullOrEmpty(section["ClientId"]))
            {
                section["ClientId"] = Guid.NewGuid().ToString();
                saveSettings = true;
            }

            if (string.IsNullOrEmpty(loaderName))
            {
                section["LoaderName"] = "unknown";
                saveSettings = true;
            }
        }
        catch (Exception ex)
        {
            // Errors are printed and swallowed; the returned flag still reflects any write that
            // succeeded before the failure.
            Console.WriteLine(ex.Message);
        }

        return saveSettings;
    }
}
